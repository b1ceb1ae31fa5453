/*
 * Draws the game's screens with Unity's immediate-mode GUI, picking one each OnGUI call in
 * priority order: the title until it is tapped, then the map (cube, achievement icon, unlocked
 * constellation pictures, share panel), then the in-stage pause button and menu. Each branch
 * stamps time fields every frame so that, on switching, the other branch's buttons fade in or out
 * from that moment. Start copies the twelve constellation images into persistent storage so the
 * share call can attach them by file path.
 */
using UnityEngine;
using System.Collections;

public class GUIManager : MonoBehaviour {
	public delegate IEnumerator IEAction();
	/// <summary>
	/// Screen size is read once, when the component is constructed, so every layout rect uses that
	/// size.
	/// </summary>
	int w=Screen.width;
	int h=Screen.height;

	public GUISkin skin;
	public GUISkin mainSkin;
	public bool mapFlag=true;
	private bool gameStartFlag=true;

	public IEAction OnGameStart;
	public Texture title;
	public Texture credit1;
	public Texture credit2;
	public Texture shareButton;
	public Texture stopButton;
	public Texture playButton;
	public Texture backButton;
	public Texture buttonShadow;
	public Texture stopBox;
	public Texture cube;
	public Texture achievement;
	public Texture[] pictures;
	public Texture snsButtonBG;
	public Texture[] snsButtons;
	private int  snsButtonNumber;
	public bool stageFlag=false;
	public bool snsReadyFlag=false;

	/// <summary>
	/// y is scaled by width/height so the icon's top inset matches its left inset in pixels; on
	/// 1920x1080 it becomes about 0.178.
	/// </summary>
	Vector2 achievementCenter=new Vector2(0.1f,0.1f*Screen.width/Screen.height);
	float achievementLength=0.04f;
	Vector2 cubeCenter=new Vector2(0.5f,0.4f);
	float cubeLength=0.15f;
	float constellationLength=0.09f;
	string suffix=".png";
	Vector2 buttonPosition=new Vector2(0.85f,0.001f);
	/// <summary>
	/// The index into this array also picks the entries of pictures and snsButtons, the angle on
	/// the circle and the image file name, so those arrays must follow this order.
	/// </summary>
	string[] pictureNames={"aries","taurus","gemini","cancer","leo","virgo","libra","scorpio","sagittarius","capricorn","aquarius","pisces"};
	
	private float time;
	private float showTime;
	private float concealTime;
	private float stopButtonShowTime;
	private float stopButtonConcealTime;
	public bool picturesFlag=false;
	public bool stopFlag;
	bool cycleFlag=true;
	public float picturesTime;
	bool  picturesReady=false;
	private GameManager gameManager;
	public bool snsButtonFlag=false;
	private float cycleTime;
	private string storeURL;
	
	/// <summary>
	/// picturesTime starts 2 s back so map textures begin off screen: DrawTexture's offset is
	/// -2³/6, about -1.33 screen heights. cycleTime starts 4.4 s back; OnGUI then flips cycleFlag
	/// twice, one step per call, leaving the flip about 0.1 s before each credit alpha trough.
	/// </summary>
	void Awake(){
		time = Time.time;
		cycleTime = time - 4.4f;
		picturesTime = Time.time - 2f;
		picturesReady = true;
		storeURL = System.Environment.NewLine+"https://play.google.com/store/apps/details?id=YOUR_APP_ID";

	}
	
	/// <summary>
	/// Copies run one after another; each yields until its file is written.
	/// </summary>
	IEnumerator Start(){
		gameManager = GetComponent<GameManager>();
		gameManager.StopBlink();

		for(var i = 0; i < pictureNames.Length; i++){
			yield return StartCoroutine("CopyToTemporary",pictureNames[i]+suffix);
		}
	}

	IEnumerator CopyToTemporary(string fileName){
		string inFilePath = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
		string outFilePath = System.IO.Path.Combine(Application.persistentDataPath, fileName);
		// コピー先が存在してなかったらコピーする
		if (!System.IO.File.Exists(outFilePath)) {
			// WEB経由の場合はWWWで読み込む
			if (inFilePath.Contains("://")) {
				WWW www = new WWW(inFilePath);
				yield return www;
				System.IO.File.WriteAllBytes(outFilePath, www.bytes);
			} else {
				System.IO.File.Copy(inFilePath, outFilePath, true);
			}
		}
		yield return null;
	}

	void OnGUI ()
	{
		GUI.skin=skin;
		// Blink is stopped every call and restarted only in the map branch, so it runs only while
		// the map is shown.
		gameManager.StopBlink();
		if(gameStartFlag){
			GUI.color=new Color(1,1,1,BlinkAlpha());
			GUI.DrawTexture(new Rect(w*0.05f,h*0.2f,w*0.9f,h*0.2f),title,ScaleMode.ScaleToFit);

			GUI.color=new Color(1,1,1,BlinkCredit1Alpha());
			GUI.DrawTexture(new Rect(w*0.15f,h*0.35f,w*0.7f,h*0.1f),credit1,ScaleMode.ScaleToFit);
			GUI.color=new Color(1,1,1,BlinkCredit2Alpha());
			GUI.DrawTexture(new Rect(w*0.15f,h*0.35f,w*0.7f,h*0.1f),credit2,ScaleMode.ScaleToFit);

			// The tap target has no label and covers most of the title. OnGameStart must be
			// assigned before the tap, since invoking a null delegate throws.
			if (GUI.Button (new Rect (w*0.1f, h*0.2f, w*0.8f, h*0.6f), string.Empty)) {
				gameStartFlag=false;
				StartCoroutine(OnGameStart());
			}
			// Keeps showTime at now while the title shows, so the share button fades in over 1 s
			// once the map appears.
			showTime = Time.time;
		}else if(mapFlag){
			gameManager.StartBlink();
			ShowButton();
			DrawCube();
			DrawAchievement();
			for(int i=0;i<maxPictureNumber();i++){
				DrawConstellation(i);
			}
			if(IsConstellation()){
				if(snsButtonFlag){
					// The share button is handled before the full-screen button, so it takes taps
					// inside its rect; any other tap reaches the full-screen button and closes the
					// panel.
					GUI.DrawTexture(new Rect(0,0,w,h),snsButtonBG,ScaleMode.StretchToFill,true);
					GUI.DrawTexture(new Rect(w*0.15f,h*0.1f,w*0.7f,h*0.6f),snsButtons[snsButtonNumber],ScaleMode.ScaleToFit,true);
					if (GUI.Button (new Rect (w*0.15f,h*(0.1f+0.08f),w*0.7f,h*0.44f), string.Empty)) {
						GameObject.Find("SoundManager").SendMessage("PlayTap");
						// Capitalises the first letter of the name, so "leo" becomes "Leo". The
						// image path matches where CopyToTemporary wrote the file.
						SocialConnector.Share("Present positon : "+char.ToUpper(pictureNames[snsButtonNumber][0])+pictureNames[snsButtonNumber].Substring(1)+" #CubicTour"
						                      ,storeURL,System.IO.Path.Combine(Application.persistentDataPath, pictureNames[snsButtonNumber]+suffix));
						
					}
					if (GUI.Button (new Rect (0,0,w,h), string.Empty)) {
						CancelConstellation();
					}
				}
				// The hit area is larger than the drawn icon. IsSNSReady blocks it while the share
				// panel is open.
				if (GUI.Button (new Rect (w*(achievementCenter.x-achievementLength*2),h*(achievementCenter.y-achievementLength*2),w*0.15f,h*0.15f), string.Empty)) {
					if(IsSNSReady()){
						Social.ShowAchievementsUI();
					}
				}
				
				// Toggles pictures mode. Entering stops map input and turns the camera; leaving
				// restarts input. Resetting picturesTime starts the slide in DrawTexture.
				if (GUI.Button (new Rect (w*buttonPosition.x,h*buttonPosition.y,w*0.2f,h*0.2f), string.Empty)) {
					if(IsSNSReady()){
						gameManager.SendMessage("StopConstellation");
						GameObject.Find("SoundManager").SendMessage("PlayTap");
						picturesFlag=!picturesFlag;
						if(picturesFlag){
							GetComponent<InputManager>().StopCoroutine("OnStartMapInput");
							Camera.main.SendMessage("RotateToGUI");
							PlayerPrefs.SetInt("BlinkFlag",0);
						}else{
							GetComponent<InputManager>().StartCoroutine("OnStartMapInput");
							Camera.main.SendMessage("RotateToInit");
						}
						picturesTime=Time.time;
					}
				}
				if(picturesReady&&picturesFlag){
					// Assigned anew each frame while pictures show; the PlayerPrefs key limits the
					// constellation tutorial to one run.
					Camera.main.GetComponent<CameraManager>().afterRotateToGUI=delegate(){
						if(PlayerPrefs.GetInt("ConstellationTutorial")!=1){
							gameManager.SendMessage("StartConstellation");
							PlayerPrefs.SetInt("ConstellationTutorial",1);
						}
					};
					for(int i=0;i<maxPictureNumber();i++){
						if (GUI.Button (new Rect (w*(GetConstellationCenter(i).x-constellationLength),h*(GetConstellationCenter(i).y-constellationLength),w*constellationLength*1.9f,h*constellationLength*1.3f), string.Empty)) {
							// A second tap while the panel is open is ignored, so the chosen index
							// stays fixed until CancelConstellation.
							if(!snsButtonFlag){
								gameManager.SendMessage("StopConstellation");
								GameObject.Find("SoundManager").SendMessage("PlayTap");
								snsButtonFlag=true;
								snsButtonNumber=i;								
							}
						}
					}
				}				
			}
			// While the map shows, concealTime tracks now, so leaving the map fades the share
			// button from 1 to 0 over 1 s. The stop button's alpha stays at or below 0 for 2 s
			// after leaving, then rises to 1 over a second.
			concealTime=Time.time;
			stopButtonShowTime=Time.time+2f;
		}else if(stageFlag&&PlayerPrefs.GetInt("RotateTutorial")==1){
			ShowStopButton();
			if (GUI.Button (new Rect (w*buttonPosition.x,h*buttonPosition.y,w*0.2f,h*0.2f), string.Empty)) {
				GameObject.Find("SoundManager").SendMessage("PlayTap");
				stopFlag=!stopFlag;
				if(stopFlag){
					// With timeScale 0, Time.time stops advancing, so every fade and blink
					// computed from it freezes while paused.
					Time.timeScale=0;
				}else{
					Time.timeScale=1;
				}
			}
			if(stopFlag){
				GUI.DrawTexture(new Rect(0,0,w,h),stopBox,ScaleMode.StretchToFill,true);
				if (GUI.Button (new Rect (w*0.3f, h*0.3f, w*0.4f, h*0.2f), playButton)) {
					GameObject.Find("SoundManager").SendMessage("PlayTap");
					Time.timeScale=1;
					stopFlag=false;
				}
				if (GUI.Button (new Rect (w*0.3f, h*0.5f, w*0.4f, h*0.2f), backButton)) {
					GameObject.Find("SoundManager").SendMessage("PlayTap");
					Time.timeScale=1;
					stopFlag=false;
					// timeScale is restored before starting GameManager's OnGameOver.
					gameManager.StartCoroutine("OnGameOver",false);

				}
			}
			// Returning to the map keeps the share button hidden 2 s before fading in; leaving the
			// stage keeps the stop button opaque 1 s before fading out.
			showTime=Time.time+2f;
			stopButtonConcealTime=Time.time+1f;

		}else{
			ConcealButton();
			ConcealStopButton();
		}
		// Flips cycleFlag every 2π/3 s, the period of the credit sine, so the two credits take
		// turns on alternate blinks.
		if(2*Mathf.PI<3*(Time.time-cycleTime)){
			cycleTime+=2*Mathf.PI/3;
			cycleFlag=!cycleFlag;
		}
	}
	
	public bool IsMap(){
		return mapFlag;
	}

	public bool IsTitle(){
		return gameStartFlag;
	}

	public bool IsStage(){
		return stageFlag&&PlayerPrefs.GetInt("RotateTutorial")==1;
	}

	public bool IsConstellation(){
		// True only after the camera's rotation time has passed since the last toggle and from
		// stage 4 on.
		return Time.time-picturesTime>GetComponent<CameraManager>().rotateTimeToPictures&&gameManager.GetNextStage()>=4;
	}
	public bool IsSNSReady(){
		return !snsButtonFlag&&snsReadyFlag;
	}
	public void CancelConstellation(){
		GameObject.Find("SoundManager").SendMessage("PlayTap");
		snsButtonFlag=false;
	}
	public void ResetShowButtonTime(){
		showTime=Time.time;
	}

	void DrawConstellation(int i){
		var color=GUI.color;
		// The phase equals the picture's angle on the circle, so the blink travels around the
		// ring.
		GUI.color=new Color(1,1,1,Blink((i*30-60)*Mathf.PI/180));
		DrawTexture(pictures[i],GetConstellationCenter(i),constellationLength,constellationLength);
		GUI.color=color;
	}

	Vector2 GetConstellationCenter(int i){
		// Points lie on a circle of radius 0.38 about the cube, at i*30-60 degrees; y is scaled by
		// w/h to look round in pixels. GUI y grows downward, so i=0 (-60°) sits above right:
		// x≈0.69, y=0.4-0.329*w/h.
		return cubeCenter+0.38f*new Vector2(Mathf.Cos((i*30-60)*Mathf.PI/180),Mathf.Sin((i*30-60)*Mathf.PI/180)*w/h);
	}

	public Vector3 GetTapTutorialPosition(){
		// Picks a point at half the width and 70% of the height of picture 0's hit rect, then
		// flips y because screen coordinates start at the bottom while GUI rects start at the top.
		return new Vector3(w*(GetConstellationCenter(0).x-constellationLength)+w*constellationLength*1.9f*0.5f,
		                   h-(h*(GetConstellationCenter(0).y-constellationLength)+h*constellationLength*1.3f*0.7f),
		                   10);
	}

	void DrawCube(){
		DrawTexture(cube,cubeCenter,cubeLength,cubeLength);
	}
	void DrawAchievement(){
		DrawTexture(achievement,achievementCenter,achievementLength,achievementLength);
	}	
	void DrawTexture(Texture texture,Vector2 center,float lengthx,float lengthy){
		if(picturesFlag){
			// Entering pictures mode, the offset starts at minus the rotation time in screen
			// heights and rises linearly to 0. Leaving, it falls as -t³/6, e.g. -1/6 screen height
			// after 1 s.
			GUI.DrawTexture(new Rect(w*(center.x-lengthx),h*(center.y-lengthy +Mathf.Min(Time.time-picturesTime-GetComponent<CameraManager>().rotateTimeToPictures,0f))
			                         ,w*lengthx*2,h*lengthy*2),texture,ScaleMode.ScaleToFit);
		}else if(!picturesFlag){
			GUI.DrawTexture(new Rect(w*(center.x-lengthx),h*(center.y-lengthy -Mathf.Pow(Time.time-picturesTime,3)/6)
			                         ,w*lengthx*2,h*lengthy*2),texture,ScaleMode.ScaleToFit);
		}
	}
	/// <summary>
	/// Rises from 0 to 0.3 over 4 s, then to 1.1 at 5 s, then swings between 0.5 and 1.
	/// </summary>
	float BlinkAlpha(){
		if(Time.time-time<4)
			return (Time.time-time)/13.3f;
		else if(Time.time-time<5)
			return (Time.time-time-4)*0.8f+0.3f;
		else
			return (Mathf.Sin((Time.time-time-4.6f)*3)+3)/4;
	}
	float BlinkCredit1Alpha(){
		if(Time.time-time<4f)
			return (Time.time-time)/13.3f;
		else if(Time.time-time<5f)
			return (Time.time-time-4f)*0.8f+0.3f;
		else
			return ZeroOne()*(Mathf.Sin((Time.time-time-4.6f)*3)+1)/2;
	}
	float BlinkCredit2Alpha(){
		// Hidden for the first 5 s; afterwards it shares the credit1 curve but is gated by the
		// opposite cycleFlag value.
		if(Time.time-time<4f)
			return 0f;
		else if(Time.time-time<5f)
			return 0f;
		else
			return OneZero()*(Mathf.Sin((Time.time-time-4.6f)*3)+1)/2;
	}
	int ZeroOne(){
		if(Time.time-time<4){
			return 0;
		}else if(Time.time-time<5){
			return 0;
		}else{
			if(cycleFlag){
				return 1;
			}else{
				return 0;
			}
		}
	}
	int OneZero(){
		if(Time.time-time<4)
			return 0;
		else if(Time.time-time<5)
			return 0;
		else{
			if(cycleFlag){
				return 0;
			}else{
				return 1;
			}
		}	
	}
	
	float Blink(float gap){
		// Ranges from 0.2 to 1 with a period of π seconds.
		return (Mathf.Sin((Time.time-time)*2-gap)+1.5f)/2.5f;
	}
	int maxPictureNumber() {
		// One constellation per four stages, e.g. stage 4 gives 1 and 46 gives 11; stage 47 gives
		// all 12.
		if(gameManager.GetNextStage()==47)
			return pictureNames.Length;
		else
			return (int)Mathf.Floor(gameManager.GetNextStage()/4f);
	}
	/// <summary>
	/// Pauses and raises stopFlag; the pause menu is drawn only in the stage branch.
	/// </summary>
	public void Pose(){
		Time.timeScale = 0;
		stopFlag=true;
	}
	public bool IsPose(){
		return stopFlag;
	}
		
	void ShowButton(){
		Color color=GUI.color;
		// Adding (0,0,0,alpha-a) replaces only the alpha and keeps the colour, which is restored
		// afterwards.
		GUI.color=color+new Color(0,0,0,-color.a+ShowAlpha());
		GUI.DrawTexture (new Rect(w*buttonPosition.x, h*buttonPosition.y,w*0.1f,h*0.1f),shareButton,ScaleMode.ScaleToFit,true);
		GUI.color=color;
	}
	void ConcealButton(){
		Color color=GUI.color;
		GUI.color=color+new Color(0,0,0,-color.a+ConcealAlpha());
		GUI.DrawTexture (new Rect(w*buttonPosition.x, h*buttonPosition.y,w*0.1f,h*0.1f),shareButton,ScaleMode.ScaleToFit,true);
		GUI.color=color;
	}
	float ShowAlpha(){
		// Before stage 4 the share button stays invisible in both fades.
		if (gameManager.GetNextStage()>=4)
			return Mathf.Min(Time.time-showTime,1f);
		else
			return 0;
	}
	float ConcealAlpha(){
		if (gameManager.GetNextStage()>=4)
			return 1f-(Mathf.Min(Time.time-concealTime,1f));
		else
			return 0;
	}	
	void ShowStopButton(){
		Color color=GUI.color;
		GUI.color=color+new Color(0,0,0,-color.a+ShowStopButtonAlpha());
		GUI.DrawTexture (new Rect(w*buttonPosition.x, h*buttonPosition.y,w*0.1f,h*0.1f),buttonShadow,ScaleMode.ScaleToFit,true);
		GUI.DrawTexture (new Rect(w*buttonPosition.x, h*buttonPosition.y,w*0.1f,h*0.1f),stopButton,ScaleMode.ScaleToFit,true);
		GUI.color=color;
	}

	void ConcealStopButton(){
		Color color=GUI.color;
		GUI.color=color+new Color(0,0,0,-color.a+ConcealStopButtonAlpha());
		GUI.DrawTexture (new Rect(w*buttonPosition.x, h*buttonPosition.y,w*0.1f,h*0.1f),buttonShadow,ScaleMode.ScaleToFit,true);
		GUI.DrawTexture (new Rect(w*buttonPosition.x, h*buttonPosition.y,w*0.1f,h*0.1f),stopButton,ScaleMode.ScaleToFit,true);
		GUI.color=color;
	}
	float ShowStopButtonAlpha(){
			// Negative until stopButtonShowTime, then 0 to 1 over one second.
			return Mathf.Min(Time.time-stopButtonShowTime,1f);
	}
	float ConcealStopButtonAlpha(){
			return 1f-(Mathf.Min(Time.time-stopButtonConcealTime,1f));
	}		
}
