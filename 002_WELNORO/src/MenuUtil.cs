/*
 * Static menu helpers look up a child of a GameObject by path and change it only when both the
 * object and the wanted component exist, so a missing child is a silent no-op. Number count-ups
 * and gauge fills are kept in static lists and advanced, with a shared horizontal UV offset, by
 * the instance Update each frame. Other helpers read save and diver master data for category
 * checks, party membership and cost limits, and keep the time notices were last viewed in
 * PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メニュー用ユーティリティ.
/// 各メソッドは obj の子を path ("a/b/c", null なら obj 自身) で探して NGUI のウィジェットや
/// Animator を操作する. obj が null, または子が見つからない時は何もしない.
/// カウントアップ表示とゲージ演出, UV スクロールは MenuSystem が毎フレーム呼ぶ Update で進む.
/// </summary>
[System.Serializable]
public class MenuUtil
{
	/// <summary>
	/// 数値のカウントアップ表示.
	/// </summary>
	private class NumberAnim
	{
		public UILabel	label;
		public int		from;
		public int		add;
		public int		frames;
		public int		count;
	}

	/// <summary>
	/// ゲージの伸び演出.
	/// </summary>
	private class GaugeAnim
	{
		public UISprite	sprite;
		public float	from;
		public float	to;
		public int		frames;
		/// <summary>
		/// delay frames pass before count starts rising.
		/// </summary>
		public int		delay;
		public int		count;
	}

	/// <summary>
	/// Static, so every caller and every MenuUtil instance share the same pending animations.
	/// </summary>
	private static readonly List<NumberAnim>	numberAnims	= new List<NumberAnim>();
	private static readonly List<GaugeAnim>		gaugeAnims	= new List<GaugeAnim>();

	/// <summary>
	/// 1 フレームに進む UV スクロール量.
	/// </summary>
	private const float UV_SCROLL_SPEED = 1.0f / 120.0f;

	/// <summary>
	/// Only x changes, wrapping within 0 to 1, so the width-1 rect tiles without a seam.
	/// </summary>
	private static Rect uvScrollU = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

	/// <summary>
	/// 横に流れる UV 矩形 (全アイコンの枠が同じ位置で流れる).
	/// </summary>
	public static Rect UVScrollU
	{
		get { return uvScrollU; }
	}

	/// <summary>
	/// 改行を表すタグ.
	/// </summary>
	private const string BR_TAG = "<br>";

	//-------------------------------------------

	/// <summary>
	/// 演出の更新 (毎フレーム).
	/// </summary>
	public void Update()
	{
		// At 1/120 per frame the offset makes one full cycle every 120 frames. Update moves shared
		// static state, so calling it more than once a frame speeds up every effect.
		uvScrollU.x += UV_SCROLL_SPEED;
		if (uvScrollU.x >= 1.0f)
		{
			uvScrollU.x -= 1.0f;
		}

		// Iterates backwards so RemoveAt does not skip the next entry.
		for (int i = numberAnims.Count - 1; i >= 0; i--)
		{
			NumberAnim anim = numberAnims[i];
			// A destroyed label compares equal to null in Unity, so its animation is dropped
			// without touching it.
			if (anim.label == null)
			{
				numberAnims.RemoveAt(i);
				continue;
			}
			anim.count++;
			if (anim.count >= anim.frames)
			{
				anim.label.text = (anim.from + anim.add).ToString();
				numberAnims.RemoveAt(i);
			}
			else
			{
				// Integer math, multiplied before dividing. Example: from 100, add 50, frames 4
				// shows 112, 125, 137, then 150 on the fourth frame, when the entry is removed.
				anim.label.text = (anim.from + anim.add * anim.count / anim.frames).ToString();
			}
		}

		for (int i = gaugeAnims.Count - 1; i >= 0; i--)
		{
			GaugeAnim anim = gaugeAnims[i];
			if (anim.sprite == null)
			{
				gaugeAnims.RemoveAt(i);
				continue;
			}
			// Delay frames neither move the fill nor count toward frames.
			if (anim.delay > 0)
			{
				anim.delay--;
				continue;
			}
			anim.count++;
			if (anim.count >= anim.frames)
			{
				anim.sprite.fillAmount = anim.to;
				gaugeAnims.RemoveAt(i);
			}
			else
			{
				// Example: from 0 to 0.9 over 3 frames with delay 2 idles two frames, then shows
				// 0.3, 0.6 and 0.9, removing the entry on the last.
				anim.sprite.fillAmount = Mathf.Lerp(anim.from, anim.to, (float)anim.count / (float)anim.frames);
			}
		}
	}

	//-------------------------------------------

	/// <summary>
	/// obj の子を path で探す. path が空なら obj 自身.
	/// </summary>
	private static GameObject Find(GameObject obj, string path)
	{
		if (obj == null)
		{
			return null;
		}
		// A null or empty path targets obj itself.
		if (string.IsNullOrEmpty(path))
		{
			return obj;
		}
		Transform t = obj.transform.Find(path);
		return (t != null) ? t.gameObject : null;
	}

	private static T Get<T>(GameObject obj, string path) where T : Component
	{
		GameObject go = Find(obj, path);
		return (go != null) ? go.GetComponent<T>() : null;
	}

	//-------------------------------------------
	// オブジェクト

	public static void Active(GameObject obj, string path, bool active = true)
	{
		GameObject go = Find(obj, path);
		if (go != null)
		{
			go.SetActive(active);
		}
	}

	/// <summary>
	/// prefab を parent の子に作る. bParentLayer が false ならプレハブのレイヤーに戻す.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab, bool bParentLayer)
	{
		GameObject go = NGUITools.AddChild(parent, prefab);
		if (go != null && prefab != null && !bParentLayer)
		{
			// NGUITools.AddChild gives the child the parent's layer; this puts the whole tree back
			// on the prefab's layer.
			SetLayer(go, prefab.layer);
		}
		return go;
	}

	/// <summary>
	/// frame フレーム後に破棄する (閉じるアニメーションを待つ).
	/// </summary>
	public static void DestroyObject(GameObject obj, int frame)
	{
		if (obj != null)
		{
			// Frames become seconds using this frame's delta time, so the real delay varies with
			// frame rate. Example: 10 frames at 1/60 s is about 0.167 s.
			Object.Destroy(obj, frame * Time.deltaTime);
		}
	}

	/// <summary>
	/// 子も含めてレイヤーを変える.
	/// </summary>
	public static void SetLayer(GameObject obj, int layer)
	{
		if (obj != null)
		{
			NGUITools.SetLayer(obj, layer);
		}
	}

	/// <summary>
	/// src と同じレイヤーにする.
	/// </summary>
	public static void SetLayer(GameObject obj, GameObject src)
	{
		if (src != null)
		{
			SetLayer(obj, src.layer);
		}
	}

	public static void Position(GameObject obj, string path, float x, float y)
	{
		GameObject go = Find(obj, path);
		if (go != null)
		{
			Vector3 pos = go.transform.localPosition;
			go.transform.localPosition = new Vector3(x, y, pos.z);
		}
	}

	public static void Scale(GameObject obj, string path, float x, float y)
	{
		GameObject go = Find(obj, path);
		if (go != null)
		{
			Vector3 scale = go.transform.localScale;
			go.transform.localScale = new Vector3(x, y, scale.z);
		}
	}

	//-------------------------------------------
	// アニメーター

	public static void SetBool(GameObject obj, string path, string name, bool value)
	{
		Animator anim = Get<Animator>(obj, path);
		if (anim != null)
		{
			anim.SetBool(name, value);
		}
	}

	public static bool GetBool(GameObject obj, string path, string name)
	{
		Animator anim = Get<Animator>(obj, path);
		// A missing animator reads as false.
		return (anim != null) && anim.GetBool(name);
	}

	public static void SetInteger(GameObject obj, string path, string name, int value)
	{
		Animator anim = Get<Animator>(obj, path);
		if (anim != null)
		{
			anim.SetInteger(name, value);
		}
	}

	public static void SetTrigger(GameObject obj, string path, string name)
	{
		Animator anim = Get<Animator>(obj, path);
		if (anim != null)
		{
			anim.SetTrigger(name);
		}
	}

	//-------------------------------------------
	// ラベル

	/// <summary>
	/// 文字を設定する. bActive が true ならラベルを表示状態にもする
	/// (false は表示/非表示を呼び出し側で管理する時).
	/// </summary>
	public static void LabelText(GameObject obj, string path, string text, bool bActive = true)
	{
		UILabel label = Get<UILabel>(obj, path);
		if (label != null)
		{
			label.text = text;
			if (bActive)
			{
				label.gameObject.SetActive(true);
			}
		}
	}

	public static void LabelTextColor(GameObject obj, string path, string text, Color color)
	{
		UILabel label = Get<UILabel>(obj, path);
		if (label != null)
		{
			label.text = text;
			label.color = color;
		}
	}

	/// <summary>
	/// from を表示し, frame フレームかけて from + add まで数え上げる.
	/// 同じラベルのカウントアップ中なら置き換える.
	/// </summary>
	public static UILabel LabelNumber(GameObject obj, string path, int from, int add, int frame)
	{
		UILabel label = Get<UILabel>(obj, path);
		if (label == null)
		{
			return null;
		}
		// Dropping any running count-up first stops it from overwriting the new value on the next
		// Update.
		numberAnims.RemoveAll(a => a.label == label);
		// A non-positive frame count shows the final value at once and queues nothing.
		if (frame <= 0)
		{
			label.text = (from + add).ToString();
			return label;
		}
		label.text = from.ToString();
		numberAnims.Add(new NumberAnim { label = label, from = from, add = add, frames = frame });
		return label;
	}

	/// <summary>
	/// 文中の改行タグを改行にする.
	/// </summary>
	public static string ReplaceTagToBR(string text)
	{
		return (text != null) ? text.Replace(BR_TAG, "\n") : null;
	}

	public static void ReplaceTagToBR(ref string text)
	{
		text = ReplaceTagToBR(text);
	}

	/// <summary>
	/// 改行 (JSON 内のエスケープされた改行も) を改行タグにする.
	/// </summary>
	public static void ReplaceBRToTag(ref string text)
	{
		if (text != null)
		{
			// The two-character backslash-n sequence is replaced first, then real newlines; both
			// become the tag.
			text = text.Replace("\\n", BR_TAG).Replace("\n", BR_TAG);
		}
	}

	//-------------------------------------------
	// スプライト, テクスチャ, ウィジェット

	public static void SpriteName(GameObject obj, string path, string name)
	{
		UISprite sprite = Get<UISprite>(obj, path);
		if (sprite != null)
		{
			sprite.spriteName = name;
		}
	}

	public static void Texture(GameObject obj, string path, Texture texture)
	{
		UITexture tex = Get<UITexture>(obj, path);
		if (tex != null)
		{
			tex.mainTexture = texture;
		}
	}

	/// <summary>
	/// Resources のテクスチャを貼る. 空の名前はテクスチャを外す.
	/// </summary>
	public static void Texture(GameObject obj, string path, string name)
	{
		// A null or empty name clears the texture instead of loading.
		Texture(obj, path, string.IsNullOrEmpty(name) ? null : Resources.Load<Texture>(name));
	}

	/// <summary>
	/// テクスチャを読み込みが済んでから貼る. ダウンロードしたアセットバンドル (name_android.unity3d,
	/// AssetFileManager.Texture と同じ名前) があれば AssetFileManager の読み込み待ち (loadFileList) に積み,
	/// なければ GameResourceManager 経由で Resources から読む. folder はその下から探す.
	/// ext はファイルの拡張子で, Resources からの読み込みでは名前に含めない.
	/// </summary>
	public static void TextureASync(GameObject obj, string path, string name, string folder = null, string ext = null)
	{
		AssetFileManager assets = SingletonMonoBehaviour<AssetFileManager>.Instance;
		if (assets != null && assets.UseAssetBundle)
		{
			// Example: name "icon_a" looks for "icon_a_android.unity3d" under the storage path;
			// when it exists the request is queued with obj and path so the texture can be applied
			// after loading.
			string bundle = AssetFileManager.GetStoragePath() + "/" + name + "_android.unity3d";
			if (System.IO.File.Exists(bundle))
			{
				AssetFileManager.FileInfo info = new AssetFileManager.FileInfo();
				info.type = "texture";
				info.url = bundle;
				info.name = name;
				info.replaceTag = path;
				info.replaceObject = obj;
				assets.loadFileList.Add(info);
				return;
			}
		}
		// Falls back to GameResourceManager when bundles are off or no bundle file exists; folder
		// is joined with a slash when given.
		string file = string.IsNullOrEmpty(folder) ? name : folder + "/" + name;
		GameResourceManager manager = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance;
		// The texture is applied in the load callback, fetched by the same file key used to load
		// it.
		manager.LoadTexture(file, delegate { Texture(obj, path, manager.Texture(file)); });
	}

	/// <summary>
	/// お知らせが前回見た時より後に更新されたか. bDayChange の時は日付が変わってから見ていない時も真.
	/// </summary>
	public static bool IsUpdateNoticeTime(bool bDayChange)
	{
		if (SCAPI_SummaryInfomation.Data == null)
		{
			return false;
		}
		// Stored as a string; with nothing stored it reads as 0, so any positive update time
		// counts as new.
		long viewed = long.Parse(PlayerPrefs.GetString(NoticeViewTimeKey, "0"));
		if (SCAPI_SummaryInfomation.Data.NOTICE_UPDATE_TIME > viewed)
		{
			return true;
		}
		ServerClient server = SingletonMonoBehaviour<ServerClient>.Instance;
		// Compares calendar dates from the server's GetDateTime, so a view on an earlier day
		// counts as unread when bDayChange is set.
		return bDayChange && server.GetDateTime(server.ServerTime).Date != server.GetDateTime(viewed).Date;
	}

	/// <summary>
	/// お知らせを見た時刻 (サーバ時刻) を記録する.
	/// </summary>
	public static void UpdateNoticeTime()
	{
		PlayerPrefs.SetString(NoticeViewTimeKey, SingletonMonoBehaviour<ServerClient>.Instance.ServerTime.ToString());
		PlayerPrefs.Save();
	}

	private const string NoticeViewTimeKey = "NoticeViewTime";

	public static void WidgetSize(GameObject obj, string path, int width, int height)
	{
		UIWidget widget = Get<UIWidget>(obj, path);
		if (widget != null)
		{
			widget.SetDimensions(width, height);
		}
	}

	public static void WidgetColor(GameObject obj, string path, Color color)
	{
		UIWidget widget = Get<UIWidget>(obj, path);
		if (widget != null)
		{
			widget.color = color;
		}
	}

	/// <summary>
	/// path の下の全ウィジェットの色を変える.
	/// </summary>
	public static void ChildListWidgetColor(GameObject obj, string path, Color color)
	{
		GameObject go = Find(obj, path);
		if (go != null)
		{
			// Inactive children are included.
			foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
			{
				widget.color = color;
			}
		}
	}

	/// <summary>
	/// アイテムアイコン (path の下の icon, frame, bg) を設定する.
	/// depth, size が負の時はプレハブのまま.
	/// </summary>
	public static void SetItemIcon(GameObject obj, string path, string icon, string frame, string bg, Color color, int depth, int size)
	{
		GameObject root = Find(obj, path);
		if (root == null)
		{
			return;
		}
		root.SetActive(true);
		// bg, icon and frame are handled in that order, so with depth d they get d, d + 1 and d +
		// 2 and the frame draws on top.
		string[] names = { "bg", "icon", "frame" };
		string[] sprites = { bg, icon, frame };
		for (int i = 0; i < names.Length; i++)
		{
			UISprite sprite = Get<UISprite>(root, names[i]);
			if (sprite == null)
			{
				continue;
			}
			// An empty sprite name hides that part; the name is assigned either way.
			sprite.gameObject.SetActive(!string.IsNullOrEmpty(sprites[i]));
			sprite.spriteName = sprites[i];
			if (names[i] == "icon")
			{
				// Only the icon is tinted; bg and frame keep their colors.
				sprite.color = color;
			}
			if (depth >= 0)
			{
				sprite.depth = depth + i;
			}
			if (size >= 0)
			{
				sprite.SetDimensions(size, size);
			}
		}
	}

	//-------------------------------------------
	// ダイバー (index は SaveData のダイバーリストのインデックス)

	/// <summary>
	/// ダイバーのマスター情報. なければ null.
	/// </summary>
	public static DiversData.DiverData GetDiverData(int index)
	{
		// Converts the inventory index to a master diver id, then looks it up; an unknown id gives
		// null.
		return diverData(SaveData.DiverIndexToDiverID(index));
	}

	private static DiversData.DiverData diverData(int diverID)
	{
		DiversData.DiverData data;
		return SingletonMonoBehaviour<DiversData>.Instance.DiverSets.TryGetValue(diverID, out data) ? data : null;
	}

	/// <summary>
	/// 強化での使い道 (DiverData.Category): 通常のダイバーはベースにも素材にもなり,
	/// パラメータ強化素材 (grow_param) はどちらでもなく, 他の素材は素材だけ.
	/// </summary>
	public static bool isDiverCategory(int diverID, int category)
	{
		DiversData.DiverData data = diverData(diverID);
		if (data == null)
		{
			return false;
		}
		// Flags are a bitmask tested against category. Example: "diver" gives MATERIAL | BASE,
		// "grow_exp" gives MATERIAL, and "grow_param" gives none, so it fails every test.
		DiversData.DiverData.Category flags = DiversData.DiverData.Category.MATERIAL;
		if (data.category == "diver")
		{
			flags |= DiversData.DiverData.Category.BASE;
		}
		else if (data.category == "grow_param")
		{
			flags = 0;
		}
		return ((int)flags & category) != 0;
	}

	// パラメータ強化素材か
	public static bool isParamCategory(int diverID)
	{
		DiversData.DiverData data = diverData(diverID);
		return data != null && data.category == "grow_param";
	}

	// 編成に入れられるダイバーか
	public static bool IsCategoryDiverIndex(int index)
	{
		return isDiverCategory(SaveData.DiverIndexToDiverID(index), (int)DiversData.DiverData.Category.BASE);
	}

	// 属性リーダーか
	public static bool IsLeaderDiver(int index)
	{
		int inventoryID = SaveData.DiverIndexToInventoryID(index);
		return inventoryID > 0 && SaveData.Data.elementLeader.Contains(inventoryID);
	}

	// 通常進化できるか
	public static bool IsEvolve(int index)
	{
		DiversData.DiverData data = GetDiverData(index);
		// Normal evolution needs an evolve id and must not carry the gem flag; IsGemEvolve takes
		// the flagged case.
		return data != null && data.evolve_id > 0 && data.param_promote_evolve_flag != 1;
	}

	// ジェム(パラメータ)進化できるか
	public static bool IsGemEvolve(int index)
	{
		DiversData.DiverData data = GetDiverData(index);
		return data != null && data.param_promote_evolve_flag == 1 && data.param_promote_evolve_id > 0;
	}

	// まだ強化できるか(レベル, スキルレベル, 覚醒のどれかが上限でない)
	public static bool canPowerup(int index)
	{
		// False only when level, skill level and overlap are all at their maximum.
		return !(SaveData.IsDiverLevelMax(index) && SaveData.IsSkillLevelMax(index) && SaveData.IsDiverOverlapMax(index));
	}

	// ★3 以上が含まれるか
	public static bool CheckListInRareDiver(List<int> indexes)
	{
		foreach (int index in indexes)
		{
			DiversData.DiverData data = GetDiverData(index);
			// rarity is zero-based, so rarity + 1 is the star count and ★3 means rarity 2 or more.
			if (data != null && data.rarity + 1 >= 3)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 立ち絵の位置をダイバーごとのオフセットにする. type は "home" (ホーム) か "diverget" (獲得演出).
	/// </summary>
	public static void DiverOffset(GameObject obj, string path, DiversData.DiverData data, string type)
	{
		if (data == null)
		{
			return;
		}
		if (type == "home")
		{
			Position(obj, path, data.offset_home_w, data.offset_home_h);
		}
		else if (type == "diverget")
		{
			// Acquisition placement uses only the height offset; x is set to 0.
			Position(obj, path, 0, data.offset_diverget_h);
		}
	}

	public static void DiverOffset(GameObject obj, string path, int diverID, string type)
	{
		DiverOffset(obj, path, diverData(diverID), type);
	}

	//-------------------------------------------
	// パーティ

	/// <summary>
	/// ダイバーがパーティ party の何番目にいるか. いなければ -1.
	/// </summary>
	public static int CheckPartyNomber(int party, int index)
	{
		// Non-positive indexes are not divers, so they never match a slot.
		if (index <= 0)
		{
			return -1;
		}
		for (int slot = 0; slot < SaveData.PARTY_MEMBER_NUM; slot++)
		{
			if (SaveData.GetPartySetsIndex(party, slot) == index)
			{
				return slot;
			}
		}
		return -1;
	}

	public static bool CheckParty(int party, int index)
	{
		return CheckPartyNomber(party, index) >= 0;
	}

	// どれかのパーティにいるか
	public static bool CheckPartyAll(int index)
	{
		int party = 0;
		int slot = 0;
		return SaveData.CheckPartyInDiverIndex(index, ref party, ref slot);
	}

	/// <summary>
	/// ダイバーを party の slot に入れてもコストが上限内か.
	/// </summary>
	public static bool CheckPartyJoin(int party, int slot, int index)
	{
		DiversData.DiverData data = GetDiverData(index);
		// Example: limit 50, other members 40, newcomer cost 12 gives 52, so the join is refused.
		return partyCost(party, slot, index) + ((data != null) ? data.cost : 0) <= SaveData.Data.partyCost;
	}

	/// <summary>
	/// slot を diverID (マスター ID) のダイバーに替えてもコストが上限内か (進化後の確認).
	/// </summary>
	public static bool CheckPartyJoinDiverID(int party, int slot, int diverID)
	{
		DiversData.DiverData data = diverData(diverID);
		// Passing index 0 excludes only slot, since members of 0 or less are already skipped.
		return partyCost(party, slot, 0) + ((data != null) ? data.cost : 0) <= SaveData.Data.partyCost;
	}

	// slot と index のダイバーを除いたパーティのコスト
	private static int partyCost(int party, int slot, int index)
	{
		int cost = 0;
		for (int i = 0; i < SaveData.PARTY_MEMBER_NUM; i++)
		{
			int member = SaveData.GetPartySetsIndex(party, i);
			// Skipping member == index keeps a diver already elsewhere in the party from being
			// counted twice when it moves into slot.
			if (i == slot || member <= 0 || member == index)
			{
				continue;
			}
			DiversData.DiverData data = GetDiverData(member);
			if (data != null)
			{
				cost += data.cost;
			}
		}
		return cost;
	}

	// 所持コイン
	public static void LabelMoney(GameObject obj, string path)
	{
		LabelText(obj, path, SaveData.Data.Money.ToString(), false);
	}

	//-------------------------------------------
	// ゲージ

	public static void Gauge(GameObject obj, string path, float value)
	{
		UISprite sprite = Get<UISprite>(obj, path);
		if (sprite != null)
		{
			// Cancels any running fill so it cannot overwrite this value later.
			gaugeAnims.RemoveAll(a => a.sprite == sprite);
			sprite.fillAmount = value;
		}
	}

	/// <summary>
	/// delay フレーム待ってから frame フレームかけて from から to まで伸ばす.
	/// </summary>
	public static void Gauge(GameObject obj, string path, float from, float to, int frame, int delay)
	{
		UISprite sprite = Get<UISprite>(obj, path);
		if (sprite == null)
		{
			return;
		}
		gaugeAnims.RemoveAll(a => a.sprite == sprite);
		// from is shown at once, even while the delay runs.
		sprite.fillAmount = from;
		// With no frames and no delay the fill jumps to to and nothing is queued; a delay with no
		// frames still waits, then finishes in one frame because frames is raised to 1.
		if (frame <= 0 && delay <= 0)
		{
			sprite.fillAmount = to;
			return;
		}
		gaugeAnims.Add(new GaugeAnim { sprite = sprite, from = from, to = to, frames = Mathf.Max(frame, 1), delay = delay });
	}

	/// <summary>
	/// ゲージ演出を止める (値はその時点のまま).
	/// </summary>
	public static void GaugeCancel(GameObject obj, string path)
	{
		UISprite sprite = Get<UISprite>(obj, path);
		if (sprite != null)
		{
			// The fill stays wherever the animation last left it.
			gaugeAnims.RemoveAll(a => a.sprite == sprite);
		}
	}
}
