using System;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Profile;


/// <summary>
/// Shared fields of the player and friends; serialized, so renaming fields breaks existing save
/// files.
/// </summary>
[Serializable]
public class LBUser
{
	//properties
	public string fb_id;		 // primary key from facebook
	public string displayName;   // for display social screen
	public string imagePath;	 // local file path
	public string imageURL;
	
	public string firstName;
	public string lastName;
	public string username;  	

	public bool   shouldDownloadAvatar;
	public Dictionary<string, float> rank; 	//[category, score]

	//constructor
	public LBUser( UserProfile fbProfile )
	{		
		rank = new Dictionary<string, float>();

		this.fb_id = fbProfile.ProfileId;
		this.firstName = fbProfile.FirstName;
		this.lastName = fbProfile.LastName;
		this.username = fbProfile.Username;

		// use string length to detemine display mode
		this.displayName = GetDisplayName();
		this.imageURL = fbProfile.AvatarLink;

		// Every new user schedules an avatar download; the manager clears the flag once it starts.
		RegisterDownloading();
	}
	

	public void UpdateProfile( UserProfile fbProfile )
	{
		// Deserialized objects may have a null rank, so it is recreated here.
		if (rank == null)
		{
			rank = new Dictionary<string, float>();
		}

		if (this.fb_id != fbProfile.ProfileId)
		{
			this.fb_id = fbProfile.ProfileId;
		}

		// The display name is rebuilt only when a name field changed.
		if (this.firstName != fbProfile.FirstName || this.lastName != fbProfile.LastName || this.username != fbProfile.Username )
		{
			this.firstName = fbProfile.FirstName;
			this.lastName = fbProfile.LastName;
			this.username = fbProfile.Username;
			
			// use string length to detemine display mode
			this.displayName = GetDisplayName();
		}
		
		// image api is always return a  new url, so we have to download every time
		if (this.imageURL != fbProfile.AvatarLink)
		{
			this.imageURL = fbProfile.AvatarLink;
			RegisterDownloading();
		}
	}
	

	private string GetDisplayName()
	{        
		// Names over 15 characters become the first 14 plus "...", e.g. 20 characters give 17; no
		// username gives an empty name.
		if (username != null && username.Length > 15)
		{
			return username.Substring(0, 14) + "...";
		}

		return username ?? string.Empty;
	}


	private void RegisterDownloading()
	{
		// The folder name is hard-coded here and must match the folder the manager creates.
		imagePath = Application.persistentDataPath + "/Avatars/" + fb_id + ".png";
		shouldDownloadAvatar = true;
	}

	public override string ToString()
	{		
		string scoreStr = "\n";

		foreach (KeyValuePair<string, float> item in rank)
		{
			scoreStr += "c:" + item.Key + " f:" + item.Value + "\n";
		}
		return "fb_id: " + fb_id + "\ndisplayName: " + displayName + "\nimagePath: " + imagePath + scoreStr;        
	}
}
