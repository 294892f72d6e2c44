using UnityEngine;
using System.Collections.Generic;

public class SocialProfile
{
	public const string KEY_PLAYER_FRIEND_CODE = "FriendCode";
	public const string KEY_FRIEND_LIST = "FriendList";	//Add value from another player to save in MyFriendList
	
	UserProfileManager userProfileManager;
	
	string friendCode;
	public string FriendCode { get { return friendCode; } }
	
	Dictionary<string,int> profileFriends;	//<UniqueID,ProfilePicID>
	public Dictionary<string,int> ProfileFriends { get { return profileFriends; } }
	
	public SocialProfile(UserProfileManager profileManager)
	{
		userProfileManager = profileManager;
		
		//Get current unique id
		friendCode = userProfileManager.GetKeyPairConfig( KEY_PLAYER_FRIEND_CODE );
		//If no unique id save in profile.
		if( string.IsNullOrEmpty(friendCode) || friendCode.Length != UniqueIdentifier.ID_LENGTH )
		{
			//Generate
			friendCode = UniqueIdentifier.GetUniqueIdByCombine();
			//Save
			userProfileManager.AddKeyPairConfig( KEY_PLAYER_FRIEND_CODE, friendCode );
		}

		//Load friend list
		LoadFriendList();
	}
	
	private void LoadFriendList()
	{
		List<string> friendCode = userProfileManager.GetListConfig( KEY_FRIEND_LIST );
		
		// Invalid stored codes are skipped, and the list is left untouched.
		profileFriends = new Dictionary<string, int>();
		for( int i = 0; i < friendCode.Count; i++ )
		{
			bool isValidate = UniqueIdentifier.ValidateID( friendCode[i] );
			if( isValidate )
			{
				profileFriends.Add(friendCode[i], GetProfilePicID(friendCode[i]));
			}
		}
	}
	
	public bool AddNewFriend( string friendCode )
	{
		//Check friend code is valid
		bool isValidatedFriendCode = UniqueIdentifier.ValidateID( friendCode );
		if( isValidatedFriendCode == false  )
		{
			return false;
		}
		
		//Check friend code is in list already
		if( profileFriends.ContainsKey(friendCode) )
		{
			return false;
		}
		
		//Check friend code is not your own
		if(friendCode == FriendCode)
		{
			return false;
		}

		//Add to list
		userProfileManager.AddListConfig( KEY_FRIEND_LIST, friendCode );
		//Add to dictionary
		profileFriends.Add(friendCode, GetProfilePicID(friendCode));
		return true;
	}

	public int GetProfilePicID(string checkID)
	{
		// Codes that are not 8 characters long get picture ID 0.
		if( checkID.Length != UniqueIdentifier.ID_LENGTH ){
			return 0;
		}
		string newDataChk = UniqueIdentifier.SwapOrder(checkID);
		// The picture ID is the single digit at index 5 of the reordered code, so it is in the
		// range 0 to 9.
		return int.Parse( newDataChk.Substring(UniqueIdentifier.PICTURE_INDEX,1) );
	}

}
