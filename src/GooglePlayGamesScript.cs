/*
 * Signs the player in to Google Play Games at start and remembers whether it worked. Achievement
 * then increments a listed achievement by 5 steps and shows the achievements screen once the call
 * returns.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

public class GooglePlayGamesScript : MonoBehaviour {
	private bool accessFlag = false;

	private string[] ids;

	void Start () {
		ids = new string[] { 
			"ACHIEVEMENT_ID_1", 
			"ACHIEVEMENT_ID_2", 
			"ACHIEVEMENT_ID_3", 
			"ACHIEVEMENT_ID_4", 
			"ACHIEVEMENT_ID_5", 
			"ACHIEVEMENT_ID_6", 
			"ACHIEVEMENT_ID_7", 
			"ACHIEVEMENT_ID_8", 
			"ACHIEVEMENT_ID_9", 
			"ACHIEVEMENT_ID_10", 
			"ACHIEVEMENT_ID_11", 
			"ACHIEVEMENT_ID_12"};

		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate ();
		
		Social.localUser.Authenticate ((bool success) => {
			accessFlag = success;
		});
	}

	/// <summary>
	/// i is one-based, so 1 selects ids[0]; nothing is sent unless sign-in succeeded.
	/// </summary>
	public void Achievement(int i)
	{
		if (accessFlag == true) {
			(Social.Active as GooglePlayGames.PlayGamesPlatform).IncrementAchievement (ids [i-1], 5, (bool success) => {
				// Opens the achievements screen whatever the increment's result.
				Social.ShowAchievementsUI ();
			});
		}
	}
}
