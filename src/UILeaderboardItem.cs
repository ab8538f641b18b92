/*
 * Fills one leaderboard row with rank, name and score. The player's own row uses a dark text
 * colour, while other rows use an accent colour for the rank and white for the rest. If the image
 * path names an existing local file, that file is loaded as the avatar; otherwise the avatar
 * texture is left unchanged.
 */
using UnityEngine;
using System.IO;

public class UILeaderboardItem : ETCUIObject
{
	public void SetItem(LBPlayerInfo data, int rank)
	{
		SetValue("LabelRank", rank);
		SetText("LabelName", data.name);
		SetValue("LabelScore", data.score);
		
		
		// Row
		GetLabel("LabelRank").label.color = data.isMyself ? new Color(0.007843138f, 0.1882353F, 0.30980393F) : new Color(0.047058824f, 1F, 0.7137255F);
		GetLabel("LabelName").label.color = data.isMyself ? new Color(0.007843138f, 0.1882353F, 0.30980393F) : Color.white;
		GetLabel("LabelScore").label.color = data.isMyself ? new Color(0.007843138f, 0.1882353F, 0.30980393F) : Color.white;
		
		if(!string.IsNullOrEmpty(data.image) && File.Exists (data.image)) {		
			byte[] imageBytes = File.ReadAllBytes(data.image);
			if(imageBytes != null) {
				// The 2 by 2 size is only a placeholder, because LoadImage resizes the texture to
				// the decoded image.
				Texture2D texture = new Texture2D(2, 2);
				texture.LoadImage(imageBytes);
				GetObject("TextureAvatar").GetComponent<UITexture>().mainTexture = texture;
			}
		}
	}
}
