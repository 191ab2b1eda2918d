/*
 * Holds an inspector-assigned list of UITexture references and defines no behaviour.
 */
using UnityEngine;
using System.Collections.Generic;

public class frend_cursor : MonoBehaviour {

	[SerializeField]
	private List<UITexture> imageList;

}
