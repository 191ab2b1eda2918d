using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Treasure boxes dropped by defeated enemies: each box falls from the enemy and flies to the next
/// free slot of the box row at the top of the screen, where it stays for the rest of the battle.
/// </summary>
public class GameFieldTreasureManager : SingletonMonoBehaviour<GameFieldTreasureManager>
{
	const float c_dropTime = 0.5f;	//!< 敵の位置で跳ねる秒数
	const float c_flyTime = 0.5f;	//!< 宝箱の列まで飛ぶ秒数

	[SerializeField] private GameObject boxRoot;	//!< 宝箱の列（子 "box_0".. が置き場所）

	public List<GameObject> dropBoxList = new List<GameObject>();		//!< 手に入れた宝箱
	public List<string> dropBoxGetNameList = new List<string>();		//!< 手に入れた宝箱の名前（中断データ用）
	public int dropBoxIndex;											//!< 次の宝箱の置き場所

	int dropping;	//!< 演出中の宝箱の数

	/// <summary>
	/// enemyIndex の敵が dropId の宝箱を落とす. dropId は宝箱の画像番号 + 1.
	/// </summary>
	public void DropBox(int enemyIndex, int dropId)
	{
		string name = BoxName(dropId - 1);
		dropBoxGetNameList.Add(name);

		GameObject box = CreateBox(name);
		box.transform.position = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyTargetPos(enemyIndex);
		int slot = dropBoxIndex++;
		dropBoxList.Add(box);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("BoxDrop");
		StartCoroutine(FlyToSlot(box, slot));
	}

	/// <summary>
	/// 宝箱の演出中なら true. 演出が終わるまで進行を止めるのに使う.
	/// </summary>
	public bool CheckDropBox()
	{
		return dropping > 0;
	}

	/// <summary>
	/// 中断データから戻した dropBoxGetNameList の宝箱を列に並べ直す.
	/// </summary>
	public void SetGetDropBox()
	{
		foreach (GameObject box in dropBoxList)
		{
			Destroy(box);
		}
		dropBoxList.Clear();
		for (int i = 0; i < dropBoxGetNameList.Count; i++)
		{
			GameObject box = CreateBox(dropBoxGetNameList[i]);
			box.transform.position = SlotPosition(i);
			dropBoxList.Add(box);
		}
		dropBoxIndex = dropBoxGetNameList.Count;
	}

	static string BoxName(int image)
	{
		return "treasure_box_" + image;
	}

	GameObject CreateBox(string name)
	{
		GameObject prefab = Resources.Load("INGame/" + name) as GameObject;
		GameObject box = NGUITools.AddChild(boxRoot, prefab);
		box.name = name;
		MenuUtil.SetLayer(box, prefab.layer);
		return box;
	}

	Vector3 SlotPosition(int slot)
	{
		return boxRoot.transform.Find("box_" + slot).position;
	}

	IEnumerator FlyToSlot(GameObject box, int slot)
	{
		dropping++;
		MenuUtil.SetTrigger(box, null, "drop");
		yield return new WaitForSeconds(c_dropTime);

		Vector3 from = box.transform.position;
		Vector3 to = SlotPosition(slot);
		for (float t = 0f; t < c_flyTime; t += Time.deltaTime)
		{
			box.transform.position = Vector3.Lerp(from, to, t / c_flyTime);
			yield return null;
		}
		box.transform.position = to;
		MenuUtil.SetTrigger(box, null, "get");
		dropping--;
	}
}
