/*
 * Drives the level-selection screen: ambient animations and level unlocking. Start first applies
 * unlock state, then starts loops that reschedule themselves by name through Invoke (bubbles,
 * balloons, duck), plus a bird that alternates between two tweens through completion callbacks.
 * Unlocks are the PlayerPrefs keys Clinic, Spa and Circus; a successful rewarded video sets one
 * and reloads this scene so ActiveScene applies it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SelectionSceneScript : MonoBehaviour
{
	public GameObject[] indicators;
	public GameObject cloudOne;
	public GameObject cloudTwo;
	public GameObject baloons;
	public GameObject bubble;
	public RectTransform bird;
	public string path;
	public Image baloonImage;
	public GameObject duck;
	GameObject bubbleImage;
	GameObject balImage;

	private void Start()
    {
		// Must run before Indicators, which only animates indicators whose level button
		// ActiveScene may have just enabled.
		ActiveScene();
		Indicators();
		BubblesFloat();
		BirdFlyAnimation();
		Baloons();
		Clouds();
		bubbleImage = bubble;
		balImage = baloons;
	}

	void BubblesFloat() 
	{
		// Integer Range excludes the maximum, so ranX is -108 to -1.
		float ranX = UnityEngine.Random.Range(-108, 0);
		float ranScale = UnityEngine.Random.Range(.25f, .55f);
		
		bubbleImage = Instantiate(bubble, new Vector3(ranX, 39f, 0), Quaternion.identity);
		// worldPositionStays false makes the spawn position count as local to the parent.
		bubbleImage.transform.SetParent(bubble.transform.parent, false);

		LeanTween.moveY(bubbleImage.GetComponent<RectTransform>(), 400f, 3.75f);
		bubbleImage.transform.localScale = new Vector2(ranScale, ranScale);
		// Destroyed when its 3.75s rise ends, while a new bubble starts every 1.15s.
		Destroy(bubbleImage, 3.75f);
		Invoke("BubblesFloat", 1.15f);
	}
	
	void BirdFlyAnimation()
	{
		float ranX = UnityEngine.Random.Range(-169, 810);
		float ranY = UnityEngine.Random.Range(208, -10);
		
		bird.localScale = new Vector2(1f, 1f);
		LeanTween.move(bird, new Vector2(821, ranY), 5.75f).setOnComplete(BirdReverseMovement);
	}

	void BirdReverseMovement() 
	{
		float ranY = UnityEngine.Random.Range(208, -10);

		// Negative x scale mirrors the bird so it faces the return direction.
		bird.localScale = new Vector2(-1f, 1f);
		LeanTween.move(bird, new Vector2(-320, ranY), 6.75f).setOnComplete(BirdFlyAnimation);
	}

	void Baloons() 
	{
		// 1 to 7, appended to path to pick a sprite from Resources, e.g. path + 3.
		int ranPic = UnityEngine.Random.Range(1, 8);
		float ranX = UnityEngine.Random.Range(40, 77);
		float ranZ = UnityEngine.Random.Range(10, 45);
		
		string pic = path + ranPic;
		baloonImage.sprite = Resources.Load<Sprite>(pic);
		baloonImage.SetNativeSize();
		
		balImage = Instantiate(baloons, new Vector3(ranX, -124.1f, 0), Quaternion.identity);
		balImage.transform.SetParent(baloons.transform.parent, false);
		
		balImage.transform.eulerAngles = new Vector3(0f, 0f, ranZ);
		LeanTween.moveY(balImage.GetComponent<RectTransform>(), 400f, 5.75f);
		Destroy(balImage, 5.75f);
		Invoke("Baloons", 2.75f);
	}

	public void ActiveScene()
	{
		// Each unlocked level hides the overlay under child 0, 1 or 2, enables its button and
		// hides its video button, so child order must be Clinic, Spa, Circus.
		if (PlayerPrefs.GetInt("Clinic") > 0)
		{
			transform.GetChild(0).Find("ClinicScene").gameObject.SetActive(false);
			transform.Find("ClinicScene").GetComponent<Button>().enabled = true;
			transform.Find("ClinicScene/VideoButton").gameObject.SetActive(false);
		}
        if (PlayerPrefs.GetInt("Spa") > 0)
        {
			transform.GetChild(1).Find("SpaScene").gameObject.SetActive(false);
			transform.Find("SpaScene").GetComponent<Button>().enabled = true;
			transform.Find("SpaScene/VideoButton").gameObject.SetActive(false);
		}
        if (PlayerPrefs.GetInt("Circus") > 0)
        {
			transform.GetChild(2).Find("CircusScene").gameObject.SetActive(false);
			transform.Find("CircusScene").GetComponent<Button>().enabled = true;
			transform.Find("CircusScene/VideoButton").gameObject.SetActive(false);
		}
	}

	public void Clouds()
    {
		float ranX = UnityEngine.Random.Range(-460, -99);

		LeanTween.moveLocalX(duck, ranX, 2.64f).setEaseInOutSine();
		Invoke("Clouds", 2.67f);
	}

	public void Indicators()
	{
		// Start delays grow by 0.1s per indicator (0.15, 0.25, 0.35...), skipped ones included, so
		// the bobbing ripples across the row.
		float dur = 0.15f;
		for (int i = 0; i < indicators.Length; i++)
		{
			if (indicators[i].transform.parent.GetComponent<Button>().enabled) 
			{
				LeanTween.moveLocalY(indicators[i], indicators[i].transform.localPosition.y + 20f, 0.45f).setDelay(dur).setLoopPingPong(-1);
			}
			dur += 0.1f;
		}
	}

	public void LoadNextScene(string _name)
	{
		// The target scene reaches LoadingScene through the NextScene key.
		PlayerPrefs.SetString("NextScene", _name);
		SceneManager.LoadScene("LoadingScene");
	}

	public GameObject videoPanel;
	int levelNum;
	public void OnVideoButtonClick(int index)
    {
		levelNum = index;
		videoPanel.SetActive(true);
    }

	public void OnPlayVideoClick()
    {
		// Assigning replaces any earlier handler. Code "1" counts as success: levelNum 2, 3 or 4
		// unlocks Clinic, Spa or Circus, and the scene reloads so ActiveScene shows it.
		U8SDKInterface.Instance.OnRewardVideo = delegate (string code)
		{
			if (code == "1")
			{
				Debug.Log("观看视频广告成功，解锁关卡：" + levelNum);
				// 发放奖励
				if (levelNum == 2)
                {
					PlayerPrefs.SetInt("Clinic", 1);
				}
				else if (levelNum == 3)
				{
					PlayerPrefs.SetInt("Spa", 1);
				}
				else if (levelNum == 4)
				{
					PlayerPrefs.SetInt("Circus", 1);
				}
				SceneManager.LoadScene("SelectionScene");
			}
			else
			{
				Debug.Log("播放视频广告失败！");
			}
			videoPanel.SetActive(false);
		};
		SDKManager.Instance.ShowReward();
    }
}
