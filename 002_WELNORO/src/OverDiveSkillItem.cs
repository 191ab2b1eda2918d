/*
 * Shows one over-dive skill slot. The icon comes from RootController's skill dictionary, and
 * callers toggle the mask, lock and arrow overlays independently.
 */
using System.Collections.Generic;
using UnityEngine;

public class OverDiveSkillItem : MonoBehaviour
{
	[SerializeField] private GameObject _icon;
	[SerializeField] private GameObject _mask;
	[SerializeField] private GameObject _lock;
	[SerializeField] private List<GameObject> _arrows;

	public void setIcon( int sid )
	{
		Dictionary<int,OverDiveSkillData> dic = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		// An id missing from the dictionary clears the icon texture and leaves the mask as it was.
		if ( !dic.ContainsKey( sid ) ) {
			MenuUtil.Texture( _icon, null, string.Empty );
			return;
		}
		// An entry with an empty icon name changes nothing. The mask is hidden only when a texture
		// load is started.
		if (!string.IsNullOrEmpty(dic[sid].skill_icon)) {
			MenuUtil.TextureASync( _icon, null, dic[sid].skill_icon );
			_mask.SetActive( false );
		}
	}

	public void lockItem()
	{
		_mask.SetActive( true );
		_lock.SetActive( true );
	}

	public void setLock( bool flag )
	{
		_lock.SetActive( flag );
	}

	public void setArrows( bool flag )
	{
		foreach ( GameObject obj in _arrows ) {
			obj.SetActive( flag );
		}
	}
}
