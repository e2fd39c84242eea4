/*
 * Plays the game's story cutscenes: the chapter 1 prologue and tutorial intro, plus the shorter
 * intros before chapter 2, chapter 3, an enemy level, the eagle-laser level and the ending. Start
 * reads PlayerPrefs flags and picks one sequence. Each sequence is a chain of coroutines and
 * Invoke calls that swap scene objects under the black overlay's fades. Dialogue goes through
 * ShowLine, which types a line and enables nextBtn; waiting coroutines then poll canNext, which
 * NextLine sets, and each of them clears it again. Every sequence ends by writing Chapter and
 * Level, clearing its own intro flag and loading Game or Menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
/// <summary>
/// The tutorial branch of Start reads this object's first eight children as the eight tutorial
/// scenes, in order. Many steps are started with Invoke by method name, so renaming any of those
/// methods silently stops the chain.
/// </summary>
public class IntroController : MonoBehaviour {

	/// <summary>
	/// Not serialized; Start takes it from tapText, so ShowTapText and HideTapText need Start to
	/// have run first.
	/// </summary>
	private TextMeshProUGUI instructionText;
	[SerializeField]
	private GameObject storyPanel;
	[SerializeField]
	private GameObject nextBtn;
	[SerializeField]
	private GameObject skipBtn;
	[SerializeField]
	private TextMeshProUGUI storyText;
	[SerializeField]
	private TextMeshProUGUI prologueText;
	[SerializeField]
	private List<string> storyLines;
	[SerializeField]
	private Image touchIcon, dontTouchIcon;

	[SerializeField]
	private AudioClip typeSFX;
	[SerializeField]
	private AudioClip nextSFX;

	/// <summary>
	/// Handshake flag: NextLine sets it, and a waiting coroutine clears it once it has acted, so
	/// one click advances one line.
	/// </summary>
	private bool canNext = false;


	[SerializeField]
	private GameObject startButton;
	/// <summary>
	/// Stays false until the prologue has finished typing, so StartScene1 ignores taps made before
	/// then.
	/// </summary>
	private bool canStart = false;

	///////*********** ACT 1 ***********///
	[SerializeField]
	private AudioClip bgMusicS1;
	[SerializeField]
	private AudioClip bushSFX;
	[SerializeField]
	private AudioClip eagleSFX;
	[SerializeField]
	private AudioClip birdChirpSFX;
	[SerializeField]
	private Transform sun, moon;
	[SerializeField]
	private Animator shakingTree_ani;
	[SerializeField]
	private Animator shakingBush_Ani;

	[SerializeField]
	private Animator eagle_Ani;

	[SerializeField]
	private Image black;
	[SerializeField]
	private Image sunShaft1, sunShaft2;
	[SerializeField]
	private List<string> scene1Lines;
	/// <summary>
	/// Set when FX_Light finishes. Butterflies and the eagle respond only after this.
	/// </summary>
	private bool isMorning = false;
	/// <summary>
	/// Shared cursor into bflies and bflyPos. Each FX_BFly takes the current slot and advances it,
	/// and the value 5 marks all butterflies as released.
	/// </summary>
	private int bflyIndex = 0;
	[SerializeField]
	private Transform[] bflies;
	[SerializeField]
	private Vector2[] bflyPos;
	/// <summary>
	/// Lets Scene1_Eagle run its sequence once, even though all five butterflies call it.
	/// </summary>
	private bool isEaglyFly = false;
	///***********         ***********///


	///////*********** ACT 2 ***********///
	[SerializeField]
	private AudioClip horrorMusic;
	[SerializeField]
	private AudioClip birdAttackSFX;
	[SerializeField]
	private AudioClip birdHurtSFX, birdScreamSFX, eagleAttackSFX;
	[SerializeField]
	private AudioClip windSFX;
	[SerializeField]
	private Animator birdAttack, eagleLeg;
	[SerializeField]
	private Animator eagle;
	[SerializeField]
	private Transform bird2, eagleRightLeg;
	[SerializeField]
	private Image birdImage;
	[SerializeField]
	private Sprite birdHurtSprite;
	[SerializeField]
	private AudioClip suspenseSFX;


	///***********         ***********///

	///////*********** ACT 3 ***********///
	[SerializeField]
	private Animator birdAni, sceneAni, cageAni;
	[SerializeField]
	private AudioClip suspense2SFX;
	[SerializeField]
	private AudioClip birdSmash, s5BgMusic;
	[SerializeField]
	private Sprite birdSmashSprite, birdNormalSprite;
	[SerializeField]
	private Image birdImaegS6;
	[SerializeField]
	private GameObject blurBG, cage ,cage2, tapText;
	[SerializeField]
	private Transform birdS5;
	[SerializeField]
	private Rigidbody2D birdRB, cageRB;

	private bool wakeUpLineDone = false;

	[SerializeField]
	private Animator scene6Ani;
	[SerializeField]
	private Rigidbody2D birdRB_s6;
	[SerializeField]
	private AudioClip birdWalkSFX, cageBrokenSFX;
	[SerializeField]
	private AudioClip trapSFX, suspense3SFX, grindSFX, flapSFX, hitGroundSFX;
   

    ///***********         ***********///

    bool isClicked = false;

	/// <summary>
	/// Filled at runtime only in the tutorial branch of Start. The other intros use the serialized
	/// scenes2, scenes3 and scenes4 lists instead.
	/// </summary>
	private List<GameObject> scenes = new List<GameObject>();

	[SerializeField]
	private List<GameObject> scenes2 = new List<GameObject>();

	[SerializeField]
	private List<GameObject> scenes3 = new List<GameObject>();

	[SerializeField]
	private List<GameObject> scenes4 = new List<GameObject>();
	/// <summary>
	/// The flags are checked in a fixed order, so if several are 1, only the first one found plays.
	/// If Tutorial is already 1 and no intro flag is set, none of the branches starts a sequence.
	/// </summary>
	void Start(){
		Instance = this;
		// Written on every load of this scene, whichever branch runs afterwards.
		PlayerPrefs.SetInt("Chapter1Level1", 1);

		Color myColor = new Color(0f,0f,0f);
		RenderSettings.ambientSkyColor = myColor;
		RenderSettings.ambientGroundColor = myColor ;
		RenderSettings.ambientEquatorColor = myColor;

		DeactiveDontTouchIcon();
		DeactiveTouchIcon();

		instructionText = tapText.GetComponent< TextMeshProUGUI>();
		HideTapText();

		if(PlayerPrefs.GetInt("IntroChapter2",0) == 1){

			 myColor = new Color(1f,1f,1f);
			RenderSettings.ambientSkyColor = myColor;
			RenderSettings.ambientGroundColor = myColor ;
			RenderSettings.ambientEquatorColor = myColor;

			startButton.active = false;
			scenes2[0].active = true;
			OpenScene1_c2();
		}
		else if(PlayerPrefs.GetInt("IntroChapter3",0) == 1){
			 myColor = new Color(1f,1f,1f);
			RenderSettings.ambientSkyColor = myColor;
			RenderSettings.ambientGroundColor = myColor ;
			RenderSettings.ambientEquatorColor = myColor;

			startButton.active = false;
			scenes4[0].active = true;
			OpenScene1_c3();
		}
		else if(PlayerPrefs.GetInt("IntroEnemy",0) == 1){
			 myColor = new Color(0f,0f,0f);
			RenderSettings.ambientSkyColor = myColor;
			RenderSettings.ambientGroundColor = myColor ;
			RenderSettings.ambientEquatorColor = myColor;

			startButton.active = false;
			scenes3[0].active = true;

			OpenScene1_enemy();
		}
		else if(PlayerPrefs.GetInt("IntroEagleLaser",0) == 1){
			 myColor = new Color(1f,1f,1f);
			RenderSettings.ambientSkyColor = myColor;
			RenderSettings.ambientGroundColor = myColor ;
			RenderSettings.ambientEquatorColor = myColor;

			startButton.active = false;
			scenes3[1].active = true;

			OpenScene_EagleLaserGun();
		}
		else if(PlayerPrefs.GetInt("IntroEnding",0) == 1){
			 myColor = new Color(1f,1f,1f);
			RenderSettings.ambientSkyColor = myColor;
			RenderSettings.ambientGroundColor = myColor ;
			RenderSettings.ambientEquatorColor = myColor;

			startButton.active = false;
			scenes3[2].active = true;

			OpenScene_Ending();
		}
		
		else if(PlayerPrefs.GetInt("Tutorial",0)==0){

			 myColor = new Color(0f,0f,0f);
		RenderSettings.ambientSkyColor = myColor;
		RenderSettings.ambientGroundColor = myColor ;
		RenderSettings.ambientEquatorColor = myColor;


		startButton.active = true;
		// Needs at least eight children. Index 0 is scene 1 and index 7 is scene 8.
		for(int i=0;i<8;i++){
			scenes.Add(transform.GetChild(i).gameObject);
		}

		instructionText = tapText.GetComponent< TextMeshProUGUI>();

		// A zero duration makes the overlay fully black at once, so OpenScene1 can fade it out.
		black.CrossFadeAlpha(1,0,true);
		touchIcon.CrossFadeAlpha(0,0,true);
		dontTouchIcon.CrossFadeAlpha(0,0,true);

		StartCoroutine(Prologue_ani());
		}


	}

	public void ShowTapText(){
		instructionText.CrossFadeAlpha(1,0.5f,true);
	}
	public void HideTapText(){
		instructionText.CrossFadeAlpha(0,0.3f,true);
	}
	/// <summary>
	/// Waits one frame, types "PROLOGUE" at 0.02 s per letter, pauses 0.7 s, then types the
	/// subtitle at 0.05 s per letter.
	/// </summary>
	IEnumerator Prologue_ani(){
		yield return null;

		string text = "PROLOGUE";
		int index = 0;
		// Counts from the text already in prologueText, so any starting text shortens the loop by
		// its length.
		while(prologueText.text.Length < text.Length){
			prologueText.text += text[index];
			index++;
			SFXPlayer.Instance.PlaySFX(typeSFX,0.2f);
			yield return new WaitForSeconds(0.02f);
		}
		touchIcon.CrossFadeAlpha(1,0.7f,true);


		// TextMeshPro rich-text size tag, so the subtitle that follows is drawn at size 50.
		prologueText.text+="\n<size=50>";
		text = "the taken";
		index = 0;
		yield return new WaitForSeconds(0.7f);
		while(index < text.Length){
			prologueText.text += text[index];
			index++;
			SFXPlayer.Instance.PlaySFX(typeSFX,0.2f);
			yield return new WaitForSeconds(0.05f);
		}

		canStart = true;
		ActiveTouchIcon();
	}
    /// <summary>
    /// Debounce for NextLine. Update reopens it every 0.2 s whether or not a click happened, so
    /// after a click the next one is accepted within 0 to about 0.2 s.
    /// </summary>
    bool canClickNext = true;
    float timerClickNext = 0.2f;
    private void Update()
    {
        if (timerClickNext > 0)
            timerClickNext -= Time.deltaTime;
        else
        {
            timerClickNext = 0.2f;
            canClickNext = true;
        }
    }
    /// <summary>
    /// Bound to the next button. It only sets canNext while nextBtn is active, and ShowStoryText
    /// turns nextBtn on only after typing ends, so a line can't be skipped mid-typing.
    /// </summary>
    public void NextLine(){
        if (!canClickNext)
            return;
        canClickNext = false;
        if (nextBtn.active){
			SFXPlayer.Instance.PlaySFX(nextSFX,0.2f);
			canNext = true;
		} 
	}

	private void ActiveTouchIcon(){
	}
	private void DeactiveTouchIcon(){
		touchIcon.CrossFadeAlpha(0,0.5f,true);
	}
	private void ActiveDontTouchIcon(){
	}
	private void DeactiveDontTouchIcon(){
		dontTouchIcon.CrossFadeAlpha(0,0.5f,true);
	}
	public void ShowLine(string line){
		StartCoroutine(ShowStoryText(line));
	}
	/// <summary>
	/// Reveals one character or markup token per frame and writes the whole prefix to storyText
	/// each time. Lines use short markers with no closing '&gt;': "&lt;n" is a newline, "&lt;b" is
	/// size 60, "&lt;sm" is size 37.16, and "&lt;s" plus a digit is that sprite index.
	/// </summary>
	IEnumerator ShowStoryText(string line){

		string current = string.Empty;
		int i=0;
		int len = line.Length;
		while(i<len){

			// "<b" and "<n" consume two characters (i++ here and again at the loop end). "<sm" and
			// "<s3" consume three. For example, "<bQuick" emits "<size=60>" and resumes at 'Q',
			// index 2.
			if(line[i].Equals('<')){
				// line[i+2] is read whenever the marker starts "<s", so such a marker needs a
				// third character. In the sprite form, int.Parse needs that character to be a
				// digit.
				if(line[i+1].Equals('s') && !line[i+2].Equals('m') ){
					current +=  "<sprite=" + int.Parse( line[i+2].ToString()) +">";
					i++;
				}
				else if(line[i+1].Equals('n')){
					current+="\n";
				}
				else if(line[i+1].Equals('b')){
					current += "<size=60>";
				}
				else if(line[i+1].Equals('s')){
					if(line[i+2].Equals('m')){
						
						
						current += "<size=37.16>";
						i++;
					}
				}
				i++;
			}
			else{
				current+=line[i];
				// Plays the type sound on source indices divisible by three, so roughly every
				// third visible letter.
				if(i%3==0){
					SFXPlayer.Instance.PlaySFX(typeSFX,0.2f);
				}
			}
			i++;
			storyText.text = current;
			yield return null;
		}
		// Enables advancing. Each dialogue coroutine turns nextBtn off again when it clears the
		// line.
		nextBtn.active = true;
	}

	/// <summary>
	/// Does nothing until canStart is set at the end of the prologue. The skip button appears only
	/// from here on.
	/// </summary>
	public void StartScene1(){
		if(!canStart)
			return;

		SFXPlayer.Instance.PlaySFX(nextSFX,0.2f);
		startButton.active = false;
		DeactiveTouchIcon();

		OpenScene1();
		skipBtn.active = true;
	}
	/// <summary>
	/// Shows each scene1Lines entry after a 0.5 s pause and waits for a click on each. An empty
	/// list goes straight to the sunrise.
	/// </summary>
	IEnumerator StartLineScene1(){
		yield return new WaitForSeconds(1);

		storyPanel.active = true;
		storyText.text = string.Empty;
		nextBtn.active = false;

		int i =0;
		while(i<scene1Lines.Count){

			yield return new WaitForSeconds(0.5f);
			ShowLine(scene1Lines[i]);

			while(!canNext){
				yield return null;
			}
			nextBtn.active = false;       
			canNext = false;
			storyText.text = string.Empty;
			i++;
               
        }

		storyText.text = string.Empty;
		storyPanel.active = false;
		nextBtn.active = false;

		Invoke("ActiveTouchIcon",1.0f);


		Scene1_Moon();
	}
	public void OpenScene1(){
		SFXPlayer.Instance.PlayMusic(bgMusicS1,0.4f);
		SFXPlayer.Instance.PlaySFX(birdChirpSFX,0.5f);

		scenes[0].active = true;

		black.CrossFadeAlpha(0,0.2f,true);
		StartCoroutine(StartLineScene1());
	}
	/// <summary>
	/// Both coroutines run at the same time. FX_Light, not the sun motion, decides when morning
	/// begins.
	/// </summary>
	public void Scene1_Moon(){
		StartCoroutine(FX_Light());
		StartCoroutine(FX_MoonAndSun());
	}
	/// <summary>
	/// Per-effect guards so repeated taps can't stack overlapping animations of the same prop.
	/// </summary>
	bool canShake = true, canShakeBush = true, canSpin=true;
	public void Scene1_Tree(){
		if(!canShake)
			return;
		canShake = false;
		StartCoroutine(FX_ShakingTree());
	}
	/// <summary>
	/// Holds the Shake bool for 0.4 s, then clears it and re-arms the guard.
	/// </summary>
	IEnumerator FX_ShakingTree(){
		shakingTree_ani.SetBool("Shake",true);
		SFXPlayer.Instance.PlaySFX(bushSFX,0.6f);
		yield return new WaitForSeconds(0.4f);
		shakingTree_ani.SetBool("Shake",false);
		canShake = true;
	}
	IEnumerator FX_MoonAndSun(){
		sunShaft1.gameObject.active = true;
		sunShaft2.gameObject.active = true;

		sunShaft1.CrossFadeAlpha(0,0,true);
		sunShaft2.CrossFadeAlpha(0,0,true);


		// Moves the sun 10% of the way to x = -400 each frame until it passes -388. From x = 0
		// that takes 34 frames (400·0.9^34 ≈ 11.7), moving the moon 850 units left. The speed
		// depends on frame rate.
		while(sun.localPosition.x > -388){
			sun.localPosition = Vector3.Lerp(sun.localPosition,new Vector3(-400,588,0),0.1f);
			moon.localPosition-=new Vector3(25,15,0);
			yield return null;
		}

		sunShaft1.CrossFadeAlpha(0.8f,1.5f,true);
		sunShaft2.CrossFadeAlpha(0.6f,1.5f,true);
	}
	/// <summary>
	/// Brightens ambient light 5% of the remaining way toward 0.82 each frame. From black, red
	/// passes 0.81 after 86 frames (0.82·(1−0.95^86) ≈ 0.8101). Only then does morning start.
	/// </summary>
	IEnumerator FX_Light(){


		Color sky = new Color(0,0,0,1);

		Vector3 color = new Vector3(sky.r/255,sky.g/255,sky.b/255);
		while(sky.r < 0.81f){
			color = Vector3.Lerp(color,new Vector3(0.82f,0.82f,0.82f),0.05f);

			sky.r = color.x;
			sky.g = color.y;
			sky.b = color.z;

			RenderSettings.ambientGroundColor =  RenderSettings.ambientEquatorColor = RenderSettings.ambientSkyColor = sky;
			yield return null;
		}
		isMorning = true;
		StartCoroutine(StartLineScene1_BFly_Bush());

	}
	/// <summary>
	/// Runs once morning starts. The automatic bush shake on the next frame releases the
	/// butterflies without a tap, because isMorning is already true.
	/// </summary>
	IEnumerator StartLineScene1_BFly_Bush(){
        DeactiveTouchIcon();
        SFXPlayer.Instance.PlaySFX(bushSFX,0.8f);
		yield return null;
		Scene1_Bush();
		nextBtn.active = false;
		canNext = false;
		storyText.text = string.Empty;
		storyPanel.active = false;
		Invoke("ActiveTouchIcon",0.5f);

	}
	public void Scene1_Bush(){
		if(!canShakeBush)
			return;
		canShakeBush = false;
		StartCoroutine(FX_ShakingBush());
	}
	/// <summary>
	/// Butterflies are released once, when isMorning is true. Before that, or once they have flown,
	/// a bush tap just shakes the bush.
	/// </summary>
	IEnumerator FX_ShakingBush(){
		shakingBush_Ani.SetTrigger("Shake");
		if(isMorning && bflyIndex < 5)
			Scene1_ButterFly();

		SFXPlayer.Instance.PlaySFX(bushSFX,0.6f);
		canShakeBush = true;
		yield return null;
	}
	/// <summary>
	/// Each started coroutine runs up to its first yield before the next starts. So the five take
	/// slots 0 to 4 in order, and bflies and bflyPos need at least five entries.
	/// </summary>
	public void Scene1_ButterFly(){
		StartCoroutine(FX_BFly());
		StartCoroutine(FX_BFly());
		StartCoroutine(FX_BFly());
		StartCoroutine(FX_BFly());
		StartCoroutine(FX_BFly());

	}
	IEnumerator FX_BFly(){
		Transform bfly = bflies[bflyIndex];
		float timer = 0.4f;
		Vector2 pos =bflyPos[bflyIndex];
		bflyIndex++;
		while(timer>0){
			timer-=Time.deltaTime;

			bfly.localPosition = Vector3.Lerp(bfly.localPosition,pos,0.1f);
			yield return null;
		}
		// After 0.4 s all five butterflies see bflyIndex 5 and call Scene1_Eagle. Only the first
		// call gets past the isEaglyFly guard.
		if(bflyIndex >= 5){
			yield return new WaitForSeconds(0);

			Scene1_Eagle();
		}
			
		
	}
	public void Scene1_Sun(){
		if(!canSpin)
			return;
		canSpin = false;
		StartCoroutine(FX_Sun());
	}
	/// <summary>
	/// Eases the angle halfway to 720° each frame for 0.2 s, then snaps to exactly 720° so each
	/// spin ends at the same pose.
	/// </summary>
	IEnumerator FX_Sun(){
		float timer = .2f;
		Vector3 current = new Vector3(0,0,0);
		Vector3 to = new Vector3(0,0,720);
		while(timer>0){
			timer-=Time.deltaTime;

			current = Vector3.Lerp(current,to,0.5f);
			sun.localEulerAngles = current;

			yield return null;
		}

		sun.localEulerAngles = new Vector3(0,0,720);
		canSpin = true;
	}
	/// <summary>
	/// Taps on the eagle before morning do nothing.
	/// </summary>
	public void Scene1_Eagle(){
		if(isMorning){
			if(isEaglyFly){
				return;
			}
			isEaglyFly = true;
			eagle_Ani.SetTrigger("Fly1");
			StartCoroutine(StartLineScene1_Eagle());
		}
	}
	IEnumerator StartLineScene1_Eagle(){
        DeactiveTouchIcon();

        yield return new WaitForSeconds(0.2f);

		storyPanel.active = true;
		storyText.text = string.Empty;
		nextBtn.active = false;


		SFXPlayer.Instance.PlaySFX(eagleSFX,0.4f);
		ShowLine("What's that??");

		while(!canNext){
			yield return null;
		}

		storyText.text = string.Empty;
		storyPanel.active = false;
		nextBtn.active = false;
		canNext = false;

		yield return new WaitForSeconds(0.2f);
		Scene1_EagleFly();
	}
	public void Scene1_EagleFly(){


		eagle_Ani.SetTrigger("Fly2");

		Invoke("CloseScene1",0.5f);
	}
	/// <summary>
	/// The overlay fades to black over 0.5 s, and OpenScene2 is scheduled for the same 0.5 s, so
	/// the scene swap happens under full black.
	/// </summary>
	public void CloseScene1(){
		black.CrossFadeAlpha(1,0.5f,true);
		DeactiveTouchIcon();
		SFXPlayer.Instance.Stop();
		Invoke("OpenScene2",0.5f);
	}
	public void OpenScene2(){
		scenes[0].active = false;
		black.CrossFadeAlpha(0,0.5f,true);
		scenes[1].active = true;
		StartCoroutine(StartLineScene2());
	}
	IEnumerator StartLineScene2(){
        yield return new WaitForSeconds(0.1f);
        SFXPlayer.Instance.PlaySFX(horrorMusic,0.6f);

		storyPanel.active = true;
		storyText.text = string.Empty;
		nextBtn.active = false;

		ShowLine("<bAn Eagle??!!!!!");

		// Measures how long the player took to click, counted from when the line started typing.
		float timer = 0;
        while (!canNext){
            timer += Time.deltaTime;
            yield return null;
        }

		storyText.text = string.Empty;
		storyPanel.active = false;
		nextBtn.active = false;
		canNext = false;

		// Closes about 2 s after the line appeared, but never sooner than 1 s after the click. A
		// 0.4 s read gives a 1.6 s delay, and a 1.5 s read gives the 1 s floor.
		Invoke("CloseScene2",Mathf.Max(1,2-timer));
		Invoke("ActiveDontTouchIcon",0.5f);
	}

	public void CloseScene2(){
		black.CrossFadeAlpha(1,0.5f,true);
		Invoke("OpenScene3",0.5f);
		DeactiveDontTouchIcon();

		SFXPlayer.Instance.Stop();
	}

	public void OpenScene3(){
		scenes[1].active = false;
		scenes[2].active = true;
		black.CrossFadeAlpha(0,0.5f,true);


		SFXPlayer.Instance.PlayMusic(windSFX,0.3f);
		SFXPlayer.Instance.PlaySFX(birdScreamSFX,0.8f);

		StartCoroutine(StartLineScene3());
	}
	IEnumerator StartLineScene3(){
		DeactiveTouchIcon();
		yield return new WaitForSeconds(0.1f);
		storyPanel.active = true;
		storyText.text = string.Empty;
		nextBtn.active = false;

		ShowLine("<bQuick!! <smDo Something");


		while(!canNext){
			yield return null;
		}

		storyText.text = string.Empty;
		storyPanel.active = false;
		nextBtn.active = false;
		canNext = false;

		ShowTapText();

		StartCoroutine(ActiveBirdAnimator());

	}
	/// <summary>
	/// The 0.1 s delay lets the scene's controls become active before the bird's animator starts.
	/// </summary>
	IEnumerator ActiveBirdAnimator(){
		yield return new WaitForSeconds(0.1f);
		birdAttack.enabled = true;
	}
	public void CloseScene3(){
		DeactiveTouchIcon();
		black.CrossFadeAlpha(1,0.5f,true);
	}
	bool canAttack = true;
	int attackCount = 4;
	/// <summary>
	/// Tapping is accepted again only after FX_Attack finishes its 0.5 s. Once the fourth attack
	/// lands, the flag stays false.
	/// </summary>
	public void Attack(){
		if(!canAttack)
			return;

		canAttack = false;


		StartCoroutine(FX_Attack());
	}
	IEnumerator FX_Attack(){
		HideTapText();
		SFXPlayer.Instance.PlaySFX(birdAttackSFX,1);
		birdAttack.SetTrigger("Attack");

		eagleLeg.SetTrigger("Hurt");
		yield return new WaitForSeconds(0.5f);
		canAttack = true;
		attackCount--;
		// attackCount starts at 4, so the fourth completed attack (4→0) starts the eagle release.
		// canAttack is reset in the same frame, so no extra tap gets in.
		if(attackCount <= 0){
			StartCoroutine(EagleRelease());
			canAttack = false;
		}
        else
            ShowTapText();
    }
	public void BirdHurt(){
		birdAttack.SetTrigger("Hurt");

	}
	/// <summary>
	/// bird2 must carry an Animator. The scene closes 1 s after the fall starts, and scene 4 opens
	/// 0.5 s after the fade begins.
	/// </summary>
	IEnumerator EagleRelease(){
		bird2.GetComponent<Animator>().SetTrigger("Fall");
		SFXPlayer.Instance.PlaySFX(birdScreamSFX,0.7f);

		yield return new WaitForSeconds(0.5f);
		eagle.SetTrigger("Attack");
		SFXPlayer.Instance.PlaySFX(eagleAttackSFX,1);
		SFXPlayer.Instance.PlaySFX(birdHurtSFX,0.8f);

		yield return new WaitForSeconds(0.5f);

		SFXPlayer.Instance.Stop();
		CloseScene3();
		yield return new WaitForSeconds(0.5f);
		OpenScene4();
	}
	public void OpenScene4(){
		scenes[2].active = false;
		scenes[3].active = true;
		black.CrossFadeAlpha(0,0.5f,true);

		StartCoroutine(StartLineScene4());


	}
	IEnumerator StartLineScene4(){
		yield return new WaitForSeconds(0.2f);
		SFXPlayer.Instance.PlaySFX(suspenseSFX,0.6f);

		storyPanel.active = true;
		storyText.text = string.Empty;
		nextBtn.active = false;

		ShowLine("Oh no... It's already to late!!!");
		float timer=0;
		while(!canNext){
			timer+= Time.deltaTime;
			yield return null;
		}

		storyText.text = string.Empty;
		storyPanel.active = false;
		nextBtn.active = false;
		canNext = false;

		// Same timing rule as scene 2: close about 2 s after the line appeared, at least 1 s after
		// the click.
		StartCoroutine(CloseScene4(Mathf.Max(1,2-timer)));
		Invoke("ActiveDontTouchIcon",0.5f);

	}

	IEnumerator CloseScene4(float delay){
		yield return new WaitForSeconds(delay);
		SFXPlayer.Instance.Stop();
		black.CrossFadeAlpha(1,0.5f,true);
		DeactiveDontTouchIcon();

		yield return new WaitForSeconds(0.5f);
		OpenScene5();
	}

	/// <summary>
	/// The slower 2 s fade-in overlaps the 0.2 s-delayed wake-up line.
	/// </summary>
	public void OpenScene5(){
		
		scenes[3].active = false;
		scenes[4].active = true;
		black.CrossFadeAlpha(0,2f,true);

		StartCoroutine(StartLineScene5());

	}
	/// <summary>
	/// Sets wakeUpLineDone after the wake-up line clears. PlayScene5 holds its next dialogue until then.
	/// </summary>
	IEnumerator StartLineScene5(){
		yield return new WaitForSeconds(0.2f);

		storyPanel.active = true;
		storyText.text = string.Empty;
		nextBtn.active = false;

		ShowLine("Wake up Wake up!!!");
		// This line clears after a fixed 1.5 s, whether or not the player clicks.
		float timer  = 1.5f;
		while(timer>0){
			timer-=Time.deltaTime;
			yield return null;
		}
		nextBtn.active = false;
		// Clears any click made during the timed line so it doesn't advance PlayScene5's next
		// line.
		canNext = false;

		storyText.text = string.Empty;
		storyPanel.active = false;


			yield return new WaitForSeconds(0.3f);
			wakeUpLineDone = true;

		StartCoroutine(PlayScene5());
	}
	/// <summary>
	/// Runs a scripted 3.5 s of zoom and cries, then hands the bird and cage to physics. A
	/// player-driven loop follows, bouncing the bird between walls until the cage breaks.
	/// </summary>
	IEnumerator PlayScene5(){
		SFXPlayer.Instance.PlaySFX(suspense2SFX,0.4f);

		sceneAni.SetTrigger("ZoomOut");

		yield return new WaitForSeconds(1.5f);
		SFXPlayer.Instance.PlaySFX(birdHurtSFX,0.7f);
		yield return new WaitForSeconds(1f);
		SFXPlayer.Instance.PlaySFX(birdHurtSFX,0.7f);
		yield return new WaitForSeconds(0.5f);

		// Animators would keep overwriting the transforms, so they are turned off before the
		// rigidbodies become dynamic.
		sceneAni.enabled = false;
		yield return new WaitForSeconds(0.5f);

		DeactiveDontTouchIcon();
		birdAni.enabled = false;

		birdRB.isKinematic = false;
		cageRB.isKinematic = false;

		int velX = 1;
		HingeJoint2D hj = cageRB.GetComponent<HingeJoint2D>();

		Transform birdTransform = birdS5;

		while(!wakeUpLineDone){
			yield return null;
		}
		storyPanel.active = true;
		storyText.text = string.Empty;
		nextBtn.active = false;


		ShowLine("Calm down parrot! Let's find a way out of this cage");

		yield return new WaitForSeconds(0.7f);

		while(!canNext){
			yield return null;
		}

		storyText.text = string.Empty;
		storyPanel.active = false;
		nextBtn.active = false;
		canNext = false;
		ActiveTouchIcon();
		ShowTapText();
		// Captures whatever sprite is showing now, so each smash flash restores it.
		birdNormalSprite = birdImaegS6.sprite;

		// Four wall hits each flip direction and flash the sprite. On the fifth contact hitsLeft
		// is 0 and the loop exits to break the cage.
		int hitsLeft = 4;
		while(true){
			// After an impulse, the 0.4 s wait skips input and wall checks, so presses during that
			// time are lost.
			if(Input.GetButtonDown("Fire1")){
				birdRB.AddForce(new Vector2(velX*7,8),ForceMode2D.Impulse);
				HideTapText();

				yield return new WaitForSeconds(0.4f);
			}
			// Casts 1.2 units from the bird in the current facing direction, against only the Wall
			// layer.
			RaycastHit2D hit = Physics2D.Raycast(birdTransform.position,new Vector2(velX,0),1.2f,1<<LayerMask.NameToLayer("Wall"));
			if(hit.collider!=null){
				if(hitsLeft <=0)
					break;
				SFXPlayer.Instance.PlaySFX(birdSmash,0.6f);
				hitsLeft--;
				// Flipping velX turns the next raycast away from the wall just hit, so one contact
				// isn't counted again on the next frame. It also mirrors the direction of the next
				// impulse.
				velX = -velX;
				birdTransform.localScale = new Vector3(-birdTransform.localScale.x, birdTransform.localScale.y,1);
				birdImaegS6.sprite = birdSmashSprite;
				yield return new WaitForSeconds(0.25f);
				birdImaegS6.sprite = birdNormalSprite;
			}
			yield return null;
		}
		SFXPlayer.Instance.PlaySFX(birdSmash,0.6f);
		birdImaegS6.sprite = birdSmashSprite;
		// Freeing the hinge lets the dynamic cage fall.
		hj.enabled = false;
		StartCoroutine(CloseScene5());
		DeactiveTouchIcon();


	}

	IEnumerator CloseScene5(){
		yield return new WaitForSeconds(1f);
		black.CrossFadeAlpha(1,0.5f,true);
		yield return new WaitForSeconds(0.5f);
		OpenScene6();
	}

	/// <summary>
	/// Both coroutines run in parallel: the timed lines take about 2.7 s plus typing, and the walk
	/// reaches scene 7 after 4.7 s.
	/// </summary>
	void OpenScene6(){
		black.CrossFadeAlpha(0,0.5f,true);

		scenes[4].active = false;
		scenes[5].active = true;

		StartCoroutine(PlayScene6());
		StartCoroutine(StartLineScene6());
	}
	/// <summary>
	/// Both lines advance on timers alone, so no click is needed in this scene.
	/// </summary>
	IEnumerator StartLineScene6(){
		yield return new WaitForSeconds(0.4f);
		SFXPlayer.Instance.PlaySFX(cageBrokenSFX,1);
		yield return new WaitForSeconds(0.5f);

		storyPanel.active = true;
		storyText.text = string.Empty;
		nextBtn.active = false;
		ShowLine("Oh, it worked!!");
		float timer = 0.8f;
		while(timer>0){
			timer-=Time.deltaTime;
			yield return null;
		}
		canNext = false;

		storyText.text = string.Empty;
		ShowLine("Let's find a way out");

		timer=1.0f;
		while(timer>0){
			timer-=Time.deltaTime;
			yield return null;
		}


		storyText.text = string.Empty;
		storyPanel.active = false;
		nextBtn.active = false;
		canNext = false;


	}
	/// <summary>
	/// Fires Step1 to Step5 0.5 s apart. When index reaches 6 after Step5, it waits 0.7 s and opens
	/// scene 7 (2 + 4·0.5 + 0.7 = 4.7 s).
	/// </summary>
	IEnumerator PlayScene6(){
		yield return new WaitForSeconds(2);
		int index=1;
		while(true){
			HideTapText();
			scene6Ani.SetTrigger("Step"+index);
			index++;
			if(index == 6){
				DeactiveTouchIcon();
				yield return new WaitForSeconds(0.7f);
				OpenScene7();
				break;
			}
			yield return new WaitForSeconds(0.3f);
			SFXPlayer.Instance.PlaySFX(birdWalkSFX,0.6f);
			yield return new WaitForSeconds(0.2f);
		}
	}

	void OpenScene7(){
		scenes[5].active = false;
		scenes[6].active = true;
		StartCoroutine(StartLineScene7());

	}
	IEnumerator StartLineScene7(){
		DeactiveDontTouchIcon();
		yield return new WaitForSeconds(0.5f);

		SFXPlayer.Instance.PlaySFX(trapSFX,0.5f);

		yield return new WaitForSeconds(0.5f);

		SFXPlayer.Instance.PlaySFX(suspense3SFX,0.4f);

		storyPanel.active = true;
		storyText.text = string.Empty;
		nextBtn.active = false;

		ShowLine("Oh no, this can't be good...");
		float timer = 1;
		while(timer>0){
			timer-=Time.deltaTime;
			yield return null;
		}


		storyText.text = string.Empty;
		storyPanel.active = false;
		nextBtn.active = false;
		canNext = false;

		yield return new WaitForSeconds(1f);
		CloseScene7();
	}
	/// <summary>
	/// Scenes 7 and 8 switch directly, without an overlay fade.
	/// </summary>
	void CloseScene7(){
		scenes[6].active = false;
		OpenScene8();
	}
	void OpenScene8(){
		scenes[7].active = true;
		StartCoroutine(StartLineScene8());

	}

	/// <summary>
	/// Three timed lines of 0.8 s each (plus typing), then a 1 s pause before closing.
	/// </summary>
	IEnumerator StartLineScene8(){


		SFXPlayer.Instance.PlaySFX(suspenseSFX,0.5f);
		SFXPlayer.Instance.PlaySFX(grindSFX,0.3f);

		yield return new WaitForSeconds(0.3f);
		storyPanel.active = true;
		storyText.text = string.Empty;
		nextBtn.active = false;

		ShowLine("<bWhat is thissss????!!!");
		float timer = 0.8f;
		while(timer>0){
			timer-=Time.deltaTime;
			yield return null;
		}

		storyText.text = string.Empty;
		nextBtn.active = false;
		canNext = false;



		ShowLine("<bRun Parrot,Run!!");
		timer= 0.8f;
		while(timer>0){
			timer-=Time.deltaTime;
			yield return null;
		}
		storyText.text = string.Empty;
		nextBtn.active = false;
		canNext = false;


		ShowLine("I mean Fly");
		timer = 0.8f;
		while(timer>0){
			timer-=Time.deltaTime;
			yield return null;
		}

		storyText.text = string.Empty;
		storyPanel.active = false;
		nextBtn.active = false;
		canNext = false;

		yield return new WaitForSeconds(1f);
		CloseScene8();
	}
	/// <summary>
	/// Setting Tutorial to 1 stops Start from replaying the prologue on a later visit.
	/// </summary>
	void CloseScene8(){
		scenes[7].active = false;

		PlayerPrefs.SetInt("Tutorial",1);
		black.CrossFadeAlpha(1,0.5f,true);
		Invoke("LoadTutorial",0.5f);
	}

	bool isSKipped = false;
	/// <summary>
	/// isClicked makes repeated presses do nothing. Audio fades in parallel with the overlay.
	/// </summary>
	public void Skip(){
		if(isClicked)
			return;
		isClicked = true;
		StartCoroutine(VolDown());
		PlayerPrefs.SetInt("SKIPINTRO",1);
		// Only the chapter 2 and enemy intros have their own exits here. Every other state marks
		// the tutorial as seen and loads chapter 1 level 1.
		if(PlayerPrefs.GetInt("IntroChapter2") == 1){

			CloseScene2_c2();
		}
		else if(PlayerPrefs.GetInt("IntroEnemy") == 1){
			CloseS1_enemy();
		}
		else{
			PlayerPrefs.SetInt("Tutorial",1);


			black.CrossFadeAlpha(1,0.5f,true);
			Invoke("LoadTutorial",0.5f);
		}

	}
	/// <summary>
	/// Lowers volume by 0.1 per frame, about ten frames from full volume, then pins it to 0.
	/// </summary>
	IEnumerator VolDown(){
		AudioSource audio = SFXPlayer.Instance.GetAudioSource();
		while(audio.volume > 0){
			audio.volume-=0.1f;
			yield return null;
		}
		audio.volume = 0;
	}
	void LoadTutorial(){
		PlayerPrefs.SetInt("Chapter",1);
		PlayerPrefs.SetInt("Level",1);

		SceneManager.LoadScene("Game");
	}
	//Chapter2
	public void OpenScene1_c2(){
     
		DeactiveTouchIcon();
        black.CrossFadeAlpha(0, 1f, true);
		StartCoroutine(StartLineScene2_C2());
		// The move to the next step comes from this fixed 8.5 s timer, not from a click on the
		// dialogue line.
		Invoke("CloseS1_c2",8.5f);

	}
	/// <summary>
	/// The flap and impact sounds take 3.35 s (0.5 + 0.2 + 0.5 + 0.4 + 0.75 + 1) before the line
	/// appears.
	/// </summary>
	IEnumerator StartLineScene2_C2(){
        
		SFXPlayer.Instance.PlaySFX(flapSFX,0.5f);

		yield return new WaitForSeconds(0.5f);
		SFXPlayer.Instance.PlaySFX(hitGroundSFX,0.5f);

		yield return new WaitForSeconds(0.2f);
		SFXPlayer.Instance.PlaySFX(flapSFX,0.5f);

		yield return new WaitForSeconds(0.5f);
		SFXPlayer.Instance.PlaySFX(hitGroundSFX,0.5f);


		yield return new WaitForSeconds(0.4f);
		SFXPlayer.Instance.PlaySFX(flapSFX,0.5f);

		yield return new WaitForSeconds(0.75f);
		SFXPlayer.Instance.PlaySFX(hitGroundSFX,0.5f);

		yield return new WaitForSeconds(1f);
		DeactiveDontTouchIcon();
        storyPanel.active = true;
		storyText.text = string.Empty;
		ShowLine("What happned to the light???!");

		nextBtn.active = false;
		canNext = false;
		while(!canNext){
			yield return null;
		}
		nextBtn.active = false;
	}
	public void CloseS1_c2(){
		storyText.text = string.Empty;
		storyPanel.active = false;
		nextBtn.active = false;
		canNext = false;
        
        // Hides only the first child of the chapter 2 opening scene, and the second scene is
        // layered on.
        scenes2[0].transform.GetChild(0).gameObject.active = false;

        ActiveDontTouchIcon();

		OpenScene2_c2();
	}
	public void OpenScene2_c2(){
		scenes2[1].active = true;
		// After 6 s the chapter 2 intro fades out and loads, with no input needed.
		Invoke("ActiveNext",6f);
	}
	void ActiveNext(){
		DeactiveDontTouchIcon();
		CloseScene2_c2();
	}
	public void CloseScene2_c2(){
		black.CrossFadeAlpha(1, 1f, true);
		Invoke("LoadChapter2",1);

	}
	void LoadChapter2(){
		// Cleared before loading so Start won't replay this intro next time.
		PlayerPrefs.SetInt("IntroChapter2",0);

		Debug.Log("L: " + PlayerPrefs.GetInt("IsEnoughStar",0));
		// A missing key counts as 0. Only the value 1 leads into chapter 2. Otherwise the Menu
		// opens at chapter 1, level 16.
		if(PlayerPrefs.GetInt("IsEnoughStar",0) == 1){
			PlayerPrefs.SetInt("Chapter",2);
			PlayerPrefs.SetInt("Level",1);
			SceneManager.LoadScene("Game");
		}
		else{
			PlayerPrefs.SetInt("Chapter",1);
			PlayerPrefs.SetInt("Level",16);
			SceneManager.LoadScene("Menu");
		}

	}
	//Enemy
	public void OpenScene1_enemy(){
		DeactiveTouchIcon();
		black.CrossFadeAlpha(0, 1f, true);
		StartCoroutine(StartLineScene1_Enemy());
	}
	IEnumerator StartLineScene1_Enemy(){
		yield return new WaitForSeconds(2f);
		DeactiveDontTouchIcon();
		storyPanel.active = true;
		storyText.text = string.Empty;
		ShowLine("Be ready. More are coming...");

		nextBtn.active = false;
		canNext = false;

        // Starts at 2 to count the 2 s wait before the line, then adds reading time.
        float timer = 2;
		while(!canNext){
            timer += Time.deltaTime;
			yield return null;
		}
		nextBtn.active = false;

		storyPanel.active = false;
		storyText.text = string.Empty;

        // Holds the scene until 5.5 s of counted time, then adds 1 s. A click 1.5 s after the line
        // gives timer 3.5, so 2 s more, plus 1. A read over 3.5 s skips straight to the 1 s.
        while(timer < 5.5f){
            timer += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        CloseS1_enemy();

	}
    public void CloseS1_enemy()
    {

        black.CrossFadeAlpha(1, 1f, true);
        Invoke("LoadChapter2Level9", 1);
    }
	/// <summary>
	/// Clears IntroEnemy so this intro isn't replayed on the next load.
	/// </summary>
	void LoadChapter2Level9(){


		PlayerPrefs.SetInt("Chapter",2);
		PlayerPrefs.SetInt("Level",9);
        PlayerPrefs.SetInt("IntroEnemy",0);
		SceneManager.LoadScene("Game");

	}

	//Chapter3
	public void OpenScene1_c3(){
		DeactiveTouchIcon();
		black.CrossFadeAlpha(0, 1f, true);
		StartCoroutine(StartLineScene1_c3());
		
	}
	IEnumerator StartLineScene1_c3(){
		yield return new WaitForSeconds(2.5f);
		DeactiveDontTouchIcon();
		storyPanel.active = true;

		storyText.text = string.Empty;
		ShowLine("Not again!!???");

		nextBtn.active = false;
		canNext = false;

		// Counts from 2 even though the initial wait is 2.5 s.
		float timer  = 2;
		while(!canNext){
            timer += Time.deltaTime;
            yield return null;
		}
		nextBtn.active = false;

		storyPanel.active = false;
		storyText.text = string.Empty;

        // Holds the scene until the counter reaches 13. A click 3 s after the line (timer 5)
        // leaves 8 s more.
        while (timer < 13)
            
        {

            timer += Time.deltaTime;
            yield return null;


        }

        CloseS1_c3();
	}
	public void CloseS1_c3(){

        black.CrossFadeAlpha(1, 1f, true);
        Invoke("LoadChapter3", 1);

	}
	/// <summary>
	/// Clears IntroChapter3 first. With IsEnoughStar at 1, the branch depends on the Chapter3 pref.
	/// In every other case the Menu opens at chapter 2, level 16.
	/// </summary>
	void LoadChapter3(){
		PlayerPrefs.SetInt("IntroChapter3",0);

		if(PlayerPrefs.GetInt("IsEnoughStar",0) == 1){
			// Writing -2 means later checks for the value 1 fail until something sets it again.
			PlayerPrefs.SetInt("IsEnoughStar",-2);
			if(PlayerPrefs.GetInt("Chapter3",0) == 1){
				PlayerPrefs.SetInt("Chapter",3);
				PlayerPrefs.SetInt("Level",1);
				SceneManager.LoadScene("Game");
			}
            else{
                PlayerPrefs.SetInt("NotPurchaseChapter3",1);
                PlayerPrefs.SetInt("Chapter",2);
                PlayerPrefs.SetInt("Level",16);
                SceneManager.LoadScene("Menu");
            }
		}
		else{
			PlayerPrefs.SetInt("Chapter",2);
			PlayerPrefs.SetInt("Level",16);
			SceneManager.LoadScene("Menu");
		}
	}

	public void OpenScene_EagleLaserGun(){
		DeactiveTouchIcon();

		black.CrossFadeAlpha(0, 1f, true);
		// A fixed 3 s hold, then a 1 s fade before chapter 4, level 14 loads.
		Invoke("CloseScene_EagleLaserGun",3);
	}
	public void CloseScene_EagleLaserGun(){
        black.CrossFadeAlpha(1, 1f, true);
        Invoke("LoadChapter4Level14", 1);
	}
	void LoadChapter4Level14(){
		PlayerPrefs.SetInt("Chapter",4);
		PlayerPrefs.SetInt("Level",14);
		PlayerPrefs.SetInt("IntroEagleLaser",0);
		SceneManager.LoadScene("Game");

	}

	///////Ending//////
	public void OpenScene_Ending(){
		DeactiveTouchIcon();

		black.CrossFadeAlpha(0, 1f, true);
		// Closes automatically after 35 s.
		Invoke("CloseScene_Ending",35);

	}
	/// <summary>
	/// isSKipped stops a second call from scheduling LoadMenu again.
	/// </summary>
	public void CloseScene_Ending(){
		if(isSKipped)
			return;
		isSKipped = true;
		black.CrossFadeAlpha(1, 1f, true);
		Invoke("LoadMenu",1);
	}
	/// <summary>
	/// Sets Finish, resets the selection to chapter 1, level 1, and clears IntroEnding before
	/// opening the Menu.
	/// </summary>
	void LoadMenu(){
		PlayerPrefs.SetInt("Finish", 1);
		PlayerPrefs.SetInt("Chapter",1);
		PlayerPrefs.SetInt("Level",1);
		PlayerPrefs.SetInt("IntroEnding",0);
		SceneManager.LoadScene("Menu");
	}
    /// <summary>
    /// Assigned in Start, so it is null before this object's Start runs, and it refers to the last
    /// instance whose Start ran.
    /// </summary>
    public static IntroController Instance { get; set; }
}
