/*
 * Sorts a shared friend list for display by rewriting a caller's List<int> of indices into
 * searchFriendInfoList; the friend list itself is never reordered. A ButtonsObject on the same
 * object sends its button index to selectCallback. selectCallback plays a sound, maps buttons 2–11
 * to sort IDs 1–10, then passes the index list to callBackSortBack. The static SortFriends entry
 * points fill the index list with 0..Count-1 and sort it with a comparer. Every comparer except
 * the attribute one orders by diver category first and breaks ties by a stat, larger first.
 * searchFriendInfoList must be set, directly or through the three-argument SortFriends, before any
 * comparer runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuFriendSort : MonoBehaviour
{
	/// <summary>
	/// Passed unchanged as the second argument of callBackSortBack.
	/// </summary>
	[HideInInspector][SerializeField]
	public int callBackParam ;
	/// <summary>
	/// Index list that the sorts rewrite in place; when it is null, selectCallback skips both the
	/// sound and the sort.
	/// </summary>
	[SerializeField][HideInInspector]
	public List<int> callBackList ;
	[SerializeField][HideInInspector]
	public callbackSort callBackSortBack;
	/// <summary>
	/// Static, so it is shared by every instance and by the static sort methods; every comparer
	/// indexes into it.
	/// </summary>
	[HideInInspector][SerializeField]
	public static List<SaveData.FriendInfo> searchFriendInfoList = null ;
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start()
	{
		// Routes every button of the sibling ButtonsObject to selectCallback.
		ButtonsObject btn = gameObject.GetComponent< ButtonsObject>();
		if( btn != null)
		{
			btn.callBackParam = 0;
			btn.callBack = selectCallback;
		}
	}

	// Update is called once per frame
	void Update()
	{
	}
	public void selectCallback( int idx , int param )
	{
		if( callBackList != null && searchFriendInfoList != null)
		{
			switch(idx)
			{
			// Button 1 (confirm) plays sound variant 1 and sorts nothing; every other index plays
			// variant 0.
			case 1://決定
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", 1);
				break;
			default:
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", 0);
				break;
			}
			
			switch(idx)
			{
			case 1://決定
							break;
			// Sort ID is idx - 1, e.g. button 4 calls SortFriends(3), the level sort.
			case 2://順番
				SortFriends( 1, callBackList );
				break;
			case 3://属性
				SortFriends( 2, callBackList );
				break;
			case 4://レベル
				SortFriends( 3, callBackList );
				break;
			case 5://コスト
				SortFriends( 4, callBackList );
				break;
			case 6://ＨＰ
				SortFriends( 5, callBackList );
				break;
			case 7://ＡＴＫ
				SortFriends( 6 ,callBackList );
				break;
			case 8://生産数
				SortFriends( 7, callBackList );
				break;
			case 9://回復数
				SortFriends( 8, callBackList );
				break;
			case 10://ログイン順
				SortFriends( 9, callBackList );
				break;
			case 11://ランク順
				SortFriends( 10, callBackList );
				break;
			}
		}
		// Fires for every button, even when the lists were null and nothing was sorted.
		if( callBackSortBack != null)
		{
			callBackSortBack( idx, callBackParam, callBackList );
		}
	}

	
	/// <summary>
	/// Resets the list to 0..Count-1, e.g. three friends give [0,1,2]; sort ID 1 stops here and
	/// keeps the source order.
	/// </summary>
	static void SortFriendsGetOrder( List<int> slists )
	{
		slists.Clear();
		for( int i = 0 ; i < searchFriendInfoList.Count ; i++)
		{
			slists.Add( i );
		}
	}
	
	/// <summary>
	/// Category weights: diver 10, grow_exp 8, grow_skill 6, grow_evolve 4, grow_param 2, anything
	/// else 0.
	/// </summary>
	static int compareCategory( int a , int b )
	{
		int ai = 0;
		int bi = 0;
		
		SaveData.FriendInfo af = searchFriendInfoList[a];
		DiversData.DiverData adiver = (SingletonMonoBehaviour<RootController>.Instance).diverData.DiverSets[ af.DiverID];
		SaveData.FriendInfo bf = searchFriendInfoList[b];
		DiversData.DiverData bdiver = (SingletonMonoBehaviour<RootController>.Instance).diverData.DiverSets[ bf.DiverID];
		
		if(adiver.category == "diver"){
			ai += 10;
		}else if(adiver.category == "grow_exp"){
			ai += 8;
		}else if(adiver.category == "grow_skill"){
			ai += 6;
		}else if(adiver.category == "grow_evolve"){
			ai += 4;
		}
		if(adiver.category == "grow_param"){
			ai += 2;
		}
		
		if(bdiver.category == "diver"){
			bi += 10;
		}else if(bdiver.category == "grow_exp"){
			bi += 8;
		}else if(bdiver.category == "grow_skill"){
			bi += 6;
		}else if(bdiver.category == "grow_evolve"){
			bi += 4;
		}
		if(bdiver.category == "grow_param"){
			bi += 2;
		}
		// b minus a puts the higher weight first, e.g. diver (10) against grow_exp (8) gives 8 -
		// 10 = -2, so a comes first.
		return bi - ai;
	}
	
	/// <summary>
	/// Ascending attribution first; only equal attributions fall back to the category order.
	/// </summary>
	static int compareAttribute( int a , int b )
	{
		SaveData.FriendInfo af = searchFriendInfoList[a];
		DiversData.DiverData adiver = (SingletonMonoBehaviour<RootController>.Instance).diverData.DiverSets[ af.DiverID];
		SaveData.FriendInfo bf = searchFriendInfoList[b];
		DiversData.DiverData bdiver = (SingletonMonoBehaviour<RootController>.Instance).diverData.DiverSets[ bf.DiverID];
		int cat = compareCategory(a, b);
		if( adiver.attribution - bdiver.attribution == 0){
			return cat;//同じなら順番
		}
		return adiver.attribution - bdiver.attribution;
	}	
	
	static void SortFriendsAttribute( List<int> slists )
	{
		SortFriendsGetOrder(slists);
		// List.Sort is not stable, so friends that compare equal may come out in any relative
		// order.
		slists.Sort( compareAttribute );
	}
	
	/// <summary>
	/// Category first, then higher Level first, e.g. 30 against 45 gives 45 - 30 = 15, so b comes
	/// first.
	/// </summary>
	static int compareLevelMax( int a , int b )
	{
		SaveData.FriendInfo af = searchFriendInfoList[a];
		SaveData.FriendInfo bf = searchFriendInfoList[b];
		int cat = compareCategory(a, b);
		if( cat == 0){

			return bf.Level - af.Level;
		}
		return cat;
	}	
	
	static void SortFriendsLevel( List<int> slists )
	{
		SortFriendsGetOrder(slists);
		slists.Sort( compareLevelMax );
	}
	
	/// <summary>
	/// Category first, then higher diver cost first.
	/// </summary>
	static int compareCost( int a , int b )
	{
		SaveData.FriendInfo af = searchFriendInfoList[a];
		DiversData.DiverData adiver = (SingletonMonoBehaviour<RootController>.Instance).diverData.DiverSets[ af.DiverID];
		SaveData.FriendInfo bf = searchFriendInfoList[b];
		DiversData.DiverData bdiver = (SingletonMonoBehaviour<RootController>.Instance).diverData.DiverSets[ bf.DiverID];
		int cat = compareCategory(a, b);
		if( cat == 0){
			return bdiver.cost - adiver.cost;
		}
		return cat;
	}
	
	static void SortFriendsCost( List<int> slists )
	{
		SortFriendsGetOrder(slists);
		slists.Sort( compareCost );
	}
	
	/// <summary>
	/// Stats come from GetFriendInfoToDiverInfo, which runs again for both friends on every
	/// comparison.
	/// </summary>
	static int compareHP( int a , int b )
	{
		SaveData.FriendInfo af = searchFriendInfoList[a];
		SaveData.DiverInfo ainfo = SaveData.GetFriendInfoToDiverInfo( af );
		SaveData.FriendInfo bf = searchFriendInfoList[b];
		SaveData.DiverInfo binfo = SaveData.GetFriendInfoToDiverInfo( bf );
		int cat = compareCategory(a, b);
		if( cat == 0){
			return binfo.hp - ainfo.hp;
		}
		return cat;
	}	
	
	
	static void SortFriendsHP( List<int> slists )
	{
		SortFriendsGetOrder(slists);
		slists.Sort( compareHP );
	}
	
	static int compareAtk( int a , int b )
	{
		SaveData.FriendInfo af = searchFriendInfoList[a];
		SaveData.DiverInfo ainfo = SaveData.GetFriendInfoToDiverInfo( af );
		SaveData.FriendInfo bf = searchFriendInfoList[b];
		SaveData.DiverInfo binfo = SaveData.GetFriendInfoToDiverInfo( bf );
		int cat = compareCategory(a, b);
		if( cat == 0){
			return binfo.atk - ainfo.atk;
		}
		return cat;
	}	
	
	static void SortFriendsAtk( List<int> slists )
	{
		SortFriendsGetOrder(slists);
		slists.Sort( compareAtk );
	}
	/// <summary>
	/// Category first, then higher rarity first; sort ID 7 uses this comparer.
	/// </summary>
	static int compareRarity( int a , int b )
	{
		SaveData.FriendInfo af = searchFriendInfoList[a];
		DiversData.DiverData adiver = (SingletonMonoBehaviour<RootController>.Instance).diverData.DiverSets[ af.DiverID];
		SaveData.FriendInfo bf = searchFriendInfoList[b];
		DiversData.DiverData bdiver = (SingletonMonoBehaviour<RootController>.Instance).diverData.DiverSets[ bf.DiverID];
		int cat = compareCategory(a, b);
		if( cat == 0){
			return bdiver.rarity - adiver.rarity;
		}
		return	cat;
	}	
	
	static void SortFriendsRarity( List<int> slists )
	{
		SortFriendsGetOrder(slists);
		slists.Sort( compareRarity );
	}
	
	static int compareHeal( int a , int b )
	{
		SaveData.FriendInfo af = searchFriendInfoList[a];
		SaveData.DiverInfo ainfo = SaveData.GetFriendInfoToDiverInfo( af );
		SaveData.FriendInfo bf = searchFriendInfoList[b];
		SaveData.DiverInfo binfo = SaveData.GetFriendInfoToDiverInfo( bf );
		int cat = compareCategory(a, b);
		if( cat == 0){
			return binfo.heal - ainfo.heal;
		}
		return	cat;
	}
	static void SortFriendsHeal( List<int> slists )
	{
		SortFriendsGetOrder(slists);
		slists.Sort( compareHeal );
	}
	/// <summary>
	/// Category first, then larger PlayTime first, with the difference cast to int.
	/// </summary>
	static int compareLastPlay( int a , int b )
	{
		SaveData.FriendInfo af = searchFriendInfoList[a];
		SaveData.FriendInfo bf = searchFriendInfoList[b];
		int cat = compareCategory(a, b);
		if( cat == 0){
			return (int)( bf.PlayTime - af.PlayTime );
		}
		return	cat;
	}	
	
	static void SortFriendsLastPlay( List<int> slists )
	{
		SortFriendsGetOrder(slists);
		slists.Sort( compareLastPlay );
	}
	
	/// <summary>
	/// Category first, then higher player Rank first.
	/// </summary>
	static int comparePlayerRank( int a , int b )
	{
		SaveData.FriendInfo af = searchFriendInfoList[a];
		SaveData.FriendInfo bf = searchFriendInfoList[b];
		int cat = compareCategory(a, b);
		if( cat == 0){
			return bf.Rank - af.Rank;
		}
		return	cat;
	}
	static void SortFriendsPlayerRank( List<int> slists )
	{
		SortFriendsGetOrder(slists);
		slists.Sort( comparePlayerRank );
	}
	
	/// <summary>
	/// Replaces the shared list, which later comparisons will also read, and then sorts.
	/// </summary>
	public static void SortFriends( int sortID , List<int> slists , List<SaveData.FriendInfo> search_lists)
	{
		searchFriendInfoList = search_lists;
		SortFriends ( sortID , slists );
	}
	
	/// <summary>
	/// An unknown sortID leaves slists unchanged but is still stored as the saved sort ID.
	/// </summary>
	public static void SortFriends( int sortID , List<int> slists )
	{
		switch( sortID )
		{
		case 1:
			SortFriendsGetOrder(slists);
			break;
		case 2:
			SortFriendsAttribute(slists);
			break;
		case 3:
			SortFriendsLevel(slists);
			break;
		case 4:
			SortFriendsCost(slists);
			break;
		case 5:
			SortFriendsHP(slists);
			break;
		case 6:
			SortFriendsAtk(slists);
			break;
		case 7:
			SortFriendsRarity(slists);
			break;
		case 8:
			SortFriendsHeal(slists);
			break;
		case 9:
			SortFriendsLastPlay(slists);
			break;
		case 10:
			SortFriendsPlayerRank(slists);
			break;
		}
		SaveData.Data.FriendSortID = sortID;
	}
	
	/// <summary>
	/// Localized label for a sort ID; unknown IDs give a single space.
	/// </summary>
	public static string SortName( int sortID )
	{
		switch( sortID )
		{
		case 1:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_getorder");
		case 2:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_attribute");
		case 3:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_level");
		case 4:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_cost");
		case 5:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_hp");
		case 6:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_atk");
		case 7:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_rarity");
		case 8:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_heal");
		case 9:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_lastplay");
		case 10:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_rank");
		}
		return " ";
	}	
	
	/// <summary>
	/// Receives the pressed button index, callBackParam and the possibly sorted index list.
	/// </summary>
	[SerializeField][HideInInspector]
	public delegate void callbackSort( int idx, int param, List<int> lists );
}
