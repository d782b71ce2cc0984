using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ForestSceneScript : GameSceneManager
{
    [Header("Sprites")]
    public Sprite keyInLock;
    public Sprite pluckerCatch, pluckerOriginal;
    public RectTransform chain;

    public GameObject[] ing;
    public GameObject tray;
    public Sprite[] ingSprite;

    [Header("Bee Wings")]
    public GameObject[] wing1, wing2;
    public GameObject bee;
    public RectTransform[] bugs;
    public RectTransform bug;

    [Header("Net & Glass")]
    public GameObject[] nets;
    public GameObject[] glassAndNails;
    public GameObject nailHelp;
    
    [Header("Sounds")]
    public AudioClip itemComming;
    public AudioClip itemMoveOut, itemPick, itemDrop, scissorSound, spraySound, beeBuzzSound, keyUnlockSound, pluckerItemPlaceSound, pluckerItemPickSound, completeSound, trunkSound;
    public AudioClip trayComming, trayOut, sceneCompleteSound;
    AudioSource scissorSource, spraySource, beeBuzzSource;

    [Header("Scissors")]
    public GameObject[] scissors;

    [Header("Helps")]
    public GameObject scissorHelp;
    public GameObject bugHelp;
    public GameObject dustHelp;

    [Header("Others")]
    public GameObject dust;
    public Transform dustParent;
    public RectTransform dustAplha;

    public RectTransform pluckerItems;
    public Transform help;
    public Transform buttons;
    public ParticleSystem ps;
    public GameObject progressBar;
    public RectTransform progressBarFiller;
    public GameObject nextButton;
    public Transform tweakAndGlass;

    int count, bugCount, nailCount, ingNum, pluckerItemNum;
    bool isDrag;
    GameObject dustImage, nailPlucked, pluckerColl, selectedPluckerItem, scissorColl, scissorOneColl;
    [HideInInspector]
    public GameObject dustColl;

    Vector2 trayPos;
    int scissorsNum;
    bool isItemApplied;

    void Start()
    {
        WingsAnimation();

        dustImage = dust;

        Invoke("BeeBuzz", 0.45f);
        AnimateFlavor();
        CheckActiveChild();

        trayPos = tray.transform.localPosition;
        tray.transform.localPosition = new Vector2(750f, tray.transform.localPosition.y);
    }
    public void BeeBuzz()
    {
        if (beeBuzzSource == null)
        {
            beeBuzzSource = sfx.PlaySoundEffect(beeBuzzSound,true);
        }
        else
        {
            beeBuzzSource.Play();
        }
        float rand = Random.Range(0.5f, 0.7f);
        beeBuzzSource.volume = rand;
        Invoke("BeeBuzz", 7.32f);
    }
    public override void SetSelectedItem(Item item)
    {
        selectedItem = item;
        sfx.PlaySoundEffect(itemPick);

        if (selectedItem.GetComponent<DustRemove>())
        {
            selectedItem.GetComponent<DustRemove>().canDrag = true;
        }
        
    }
    /// <summary>
    /// When User Release the item
    /// </summary>
    /// <param name="item"></param>
    public override void ItemReleased(Item item)
    {
        isItemApplied = false;
        sfx.PlaySoundEffect(itemDrop);

        if (selectedItem.transform.Find("Nail") || selectedItem.transform.Find("Glass" ))
        {
            if (selectedItem.transform.Find("Nail").gameObject.activeSelf || selectedItem.transform.Find("Glass").gameObject.activeSelf)
            {
                selectedItem.transform.Find("Nail").gameObject.SetActive(false);
                selectedItem.transform.Find("Glass").gameObject.SetActive(false);
                nailPlucked.SetActive(true);
                selectedPluckerItem = null;
                Debug.Log(nailPlucked);
            }
        }
      
    }

    public override void ItemOnTriggerEnter(GameObject collidingItem)
    {
        pluckerColl = collidingItem;
        scissorColl = collidingItem;
        scissorOneColl = collidingItem;
        dustColl = collidingItem;

        if (selectedItem != null)
        {
            if (selectedItem.name.Equals("Spray") || selectedItem.name.Equals("Plucker") || selectedItem.name.Equals("Cloth"))
            {
                selectedItem.EnableDrag(true);

            }
            else
            {
                selectedItem.EnableDrag(false);
                selectedItem.DoAnimate(false);
            }
        }
    }
    public void KeyUnlock(GameObject tool)
    {
        help.gameObject.SetActive(false);
        selectedItem.transform.localPosition = new Vector3(41f, -154f, 0f);

        LTSeq seq = LeanTween.sequence(true);

        seq.append(() => {
            selectedItem.GetComponent<Image>().sprite = keyInLock;
            selectedItem.GetComponent<Image>().SetNativeSize();
        });
        seq.append(1f);
        seq.append(() => {
            sfx.PlaySoundEffect(keyUnlockSound);
            LeanTween.rotate(selectedItem.gameObject, new Vector3(0f, 0f, -25f),0.35f).setEaseLinear();
        });
        seq.append(0.75f);
        seq.append(() => {
            LeanTween.alpha(chain, 0f, 0.5f).setOnComplete(() => {
                chain.gameObject.SetActive(false);
                selectedItem.Reset();
                transform.GetComponent<Elephant>().TrunkAnimation();
                transform.GetComponent<Elephant>().ElephantHappy();
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);
                ps.Play();
                sfx.PlaySoundEffect(completeSound);
                LeanTween.scale(selectedItem.transform.parent.Find("Tick").gameObject, Vector3.one, .45f).setEaseInOutBack();
                chain.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                EnableNext();
            });
        });
		
        seq.append(1.25f);
        seq.append(() => {
            nextButton.SetActive(true);
            selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
		    transform.GetComponent<Elephant>().TrunkAnimation();
            sfx.PlaySoundEffect(sceneCompleteSound);
            PlayerPrefs.SetInt("Clinic",1);
        });
    }

    public void Scissor(GameObject cut)
    {

        cut = scissorOneColl;

        selectedItem.gameObject.SetActive(false);
        selectedItem.GetComponent<BoxCollider2D>().enabled = false;

        if (scissorSource == null)
        {
            scissorSource = sfx.PlaySoundEffect(scissorSound,true);
        }
        else
        {
            scissorSource.Play();
        }
        

        cut.transform.Find(selectedItem.name).GetComponent<Image>().enabled = true;

        if (cut.name.Equals("Scissor One"))
        {
            LeanTween.moveLocalY(cut.transform.Find(selectedItem.name).gameObject, 80f, 0.65f);
            LeanTween.moveLocalY(nets[0], -200f, 0.65f).setOnComplete(delegate ()
            {
                nets[0].SetActive(false);
                cut.transform.Find(selectedItem.name).gameObject.SetActive(false);
                LeanTween.delayedCall(.25f, () =>
                {
                    scissorSource.Stop();
                    selectedItem.gameObject.SetActive(true);
                    selectedItem.Reset();
                    selectedItem.EnableDrag(true);
                    selectedItem.GetComponent<BoxCollider2D>().enabled = true;
                    cut.SetActive(false);

                    scissorsNum++;

                    scissors[scissorsNum].GetComponent<BoxCollider2D>().enabled = true;
                    help.localPosition = scissors[scissorsNum].transform.localPosition;
                });

            });

        }

        if (cut.name.Equals("Scissor Two"))
        {
            LeanTween.moveLocalX(cut.transform.Find(selectedItem.name).gameObject, -85f, 0.65f);
            LeanTween.moveLocalY(nets[3], -200f, 0.65f);
            LeanTween.moveLocalY(nets[2], -200f, 0.65f).setOnComplete(delegate ()
            {
                nets[2].SetActive(false);
                nets[3].SetActive(false);
                cut.transform.Find(selectedItem.name).gameObject.SetActive(false);
                LeanTween.delayedCall(.25f, () =>
                {
                    scissorSource.Stop();
                    selectedItem.gameObject.SetActive(true);
                    selectedItem.Reset();
                    selectedItem.EnableDrag(true);
                    selectedItem.GetComponent<BoxCollider2D>().enabled = true;
                    cut.SetActive(false);

                    help.gameObject.SetActive(false);
                });
            });
            
            LeanTween.delayedCall(1.25f, () =>
            {
                scissorHelp.SetActive(false);
                
                this.transform.GetComponent<Elephant>().ElephantNormal();
                selectedItem.EnableDrag(false);

                sfx.PlaySoundEffect(completeSound);
                ps.Play();

                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);

                LeanTween.scale(selectedItem.transform.parent.Find("Tick").gameObject, Vector3.one, .75f).setEaseInOutBack().setOnComplete(() =>
                {
                    EnableNext();

                    sfx.StopSoundEffect();

                    selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                    LeanTween.cancelAll();
                });
            });
        }

        if (cut.name.Equals("Scissor Three"))
        {
            LeanTween.moveLocalY(cut.transform.Find(selectedItem.name).gameObject, 151f, 0.65f);
            LeanTween.moveLocalY(nets[1], -200f, 0.65f).setOnComplete(delegate ()
            {
                nets[1].SetActive(false);
                cut.transform.Find(selectedItem.name).gameObject.SetActive(false);
                LeanTween.delayedCall(.25f, () =>
                {
                    scissorSource.Stop();
                    selectedItem.gameObject.SetActive(true);
                    selectedItem.Reset();
                    selectedItem.EnableDrag(true);
                    selectedItem.GetComponent<BoxCollider2D>().enabled = true;
                    cut.SetActive(false);

                    scissorsNum++;

                    scissors[scissorsNum].GetComponent<BoxCollider2D>().enabled = true;
                    help.localPosition = scissors[scissorsNum].transform.localPosition;
                });

            });

        }
        
    }
    public void NextButtonClicked()
    {
		SceneManager.LoadScene("LoadingScene");
		PlayerPrefs.SetString("NextScene", "SelectionScene");
    }
    public void RemoveDusts(GameObject tool)
    {
        tool = dustColl;

        LeanTween.sequence(true).append(() =>
        {
            transform.GetComponent<Elephant>().EyeCloseAnimation();
            help.gameObject.SetActive(false);
            tool.GetComponent<Image>().color = new Color(tool.GetComponent<Image>().color.r, tool.GetComponent<Image>().color.g, tool.GetComponent<Image>().color.b, tool.GetComponent<Image>().color.a - 4 * Time.deltaTime);

            progressBar.SetActive(true);

            float position = 928f * Time.deltaTime;
            progressBarFiller.anchoredPosition += new Vector2(0.0f, position);

            if (progressBarFiller.localPosition.y > 0f)
            {
                transform.GetComponent<Elephant>().EyeOpenAnimation();
                transform.GetComponent<Elephant>().HeadAnimation();
                sfx.PlaySoundEffect(completeSound);
                progressBar.SetActive(false);
                selectedItem.EnableDrag(false);
                selectedItem.Reset();
                EnableNext();
                
                dustHelp.SetActive(false);
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);

                sfx.PlaySoundEffect(completeSound);

                LeanTween.scale(selectedItem.transform.parent.Find("Tick").gameObject, Vector3.one, .75f).setEaseInOutBack().setOnComplete(() =>
                {
                    selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                });
            }
        });
    }
    public void WashElephant(GameObject tool)
    {
        selectedItem.EnableDrag(true);
        tool.GetComponent<BoxCollider2D>().enabled = false;
        selectedItem.transform.localPosition = new Vector3(-42f, 44f, 0f);
    }
    void WingsAnimation()
    {

        for (int i = 0; i < wing1.Length; i++)
        {
            wing1[i].transform.DORotate(new Vector3(40f, 0f, 0f), .1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            wing2[i].transform.DORotate(new Vector3(40f, 0f, 0f), .1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        }

            BugLeftMovement();
    }
    void BugLeftMovement()
    {
        foreach (RectTransform item in bug)
        {
            //Left To Right Movement
            if (item.localPosition.x <= -419f)
            {
                item.localScale = new Vector3(-1f, 1f, 1f);
            }
            else if (item.localPosition.x >= 385f)
            {
                item.localScale = new Vector3(1f, 1f, 1f);

            }
        }

        Invoke("BugLeftMovement", .15f);
    }
    public void SprayOnBugs(GameObject tool)
    {
        LTSeq seq = LeanTween.sequence(true);
        seq.append(.15f);

        seq.append(() => {
            if (spraySource == null)
            {
                spraySource = sfx.PlaySoundEffect(spraySound,true);
            }
            else
            {
                spraySource.Play();
            }
            
            selectedItem.transform.Find("Particles").GetComponent<ParticleSystem>().Play();
        });
        seq.append(.15f);
        seq.append(() => {

            float posX = Random.Range(-218, 307);

            selectedItem.transform.GetComponent<BoxCollider2D>().enabled = true;
            if (bugCount <= bugs.Length - 1)
            {
                bugs[bugCount].GetComponent<Animator>().enabled = false;
                bugs[bugCount].localPosition = new Vector3(posX, -230f, 0f);

                wing1[bugCount].transform.DOKill();
                wing2[bugCount].transform.DOKill();

                bugs[bugCount].eulerAngles = new Vector3(0f, 0f, 145f);

                bugs[bugCount].GetComponent<BoxCollider2D>().enabled = false;
                
            }

            if (bugCount >= bugs.Length - 1)
            {
                spraySource.Stop();
                beeBuzzSource.Stop();
                CancelInvoke("BeeBuzz");
                selectedItem.Reset();
                bugHelp.SetActive(false);
                selectedItem.ResetOriginalSprite();
                selectedItem.EnableDrag(false);
                selectedItem.transform.Find("Particles").GetComponent<ParticleSystem>().Stop();
                selectedItem.transform.Find("Particles").gameObject.SetActive(false);
                selectedItem.transform.parent.Find("Particle").gameObject.SetActive(true);

                sfx.PlaySoundEffect(completeSound);

                LeanTween.scale(selectedItem.transform.parent.Find("Tick").gameObject, Vector3.one, .75f).setEaseInOutBack().setOnComplete(() =>
                {
                    selectedItem.transform.parent.Find("Particle").gameObject.SetActive(false);

                    for (int i = 0; i <= bugs.Length - 1; i++)
                    {
                        Destroy(bugs[i].gameObject);
                    }
                    LeanTween.cancelAll();
                });

                selectedItem.transform.GetComponent<Image>().sprite = ingSprite[1];
                selectedItem.transform.GetComponent<Image>().SetNativeSize();
                EnableNext();
            }

            bugCount++;
        });
    }
    public void PluckerItems(GameObject collidedWith)
    {
        if (!isItemApplied)
        {
            collidedWith = pluckerColl;
            nailPlucked = collidedWith;

            sfx.PlaySoundEffect(trayComming);
            transform.GetComponent<Elephant>().ElephantPain();
            LeanTween.moveX(tray.GetComponent<RectTransform>(), trayPos.x, .45f).setEaseInOutBack();

            LTSeq sq = LeanTween.sequence(true);
            sq.append(() =>
            {
                if (!selectedItem.transform.Find("Nail").gameObject.activeSelf)
                {
                    if (collidedWith.name.Equals("Plate"))
                    {
                        collidedWith.SetActive(true);
                
                    }
                    else
                    {
                        selectedItem.GetComponent<BoxCollider2D>().enabled = false;
                        collidedWith.SetActive(false);
                        pluckerColl.transform.SetParent(transform, false);
                        selectedPluckerItem = collidedWith;
                    }
                }
                
            });

            sq.append(.15f);

            sq.append(() =>
            {
                VisiblePlateAndPluckerItems();
            });
        }
    }
	void VisiblePlateAndPluckerItems()
	{
		selectedItem.GetComponent<Image>().sprite = pluckerCatch;
		selectedItem.GetComponent<Image>().SetNativeSize();
		
        if (pluckerColl.name.StartsWith("Nail"))
        {
			transform.GetComponent<Elephant>().EyeCloseAnimation();
			
            selectedItem.GetComponent<BoxCollider2D>().enabled = false;
            selectedItem.transform.Find("Nail").gameObject.SetActive(true);
            sfx.PlaySoundEffect(pluckerItemPickSound);
        }
        else
        {
            
            selectedItem.transform.Find("Nail").gameObject.SetActive(false);
            selectedItem.GetComponent<BoxCollider2D>().enabled = true;
        }

        if (pluckerColl.name.StartsWith("Glass"))
        {
			transform.GetComponent<Elephant>().EyeCloseAnimation();
			
            selectedItem.GetComponent<BoxCollider2D>().enabled = false;
            selectedItem.transform.Find("Glass").gameObject.SetActive(true);
            sfx.PlaySoundEffect(pluckerItemPickSound);
        }
        else
        {
            
            selectedItem.transform.Find("Glass").gameObject.SetActive(false);
            selectedItem.GetComponent<BoxCollider2D>().enabled = true;
        }

        // Only a plucker that carries an item places one on the plate.
        if (pluckerColl.name.Equals("Plate") && selectedPluckerItem)
        {
			
            selectedItem.GetComponent<Image>().sprite = pluckerOriginal;
            selectedItem.GetComponent<Image>().SetNativeSize();
            sfx.PlaySoundEffect(pluckerItemPlaceSound);
			transform.GetComponent<Elephant>().EyeOpenAnimation();

            selectedItem.GetComponent<BoxCollider2D>().enabled = true;
            tray.transform.Find(selectedPluckerItem.name).gameObject.SetActive(true);
            selectedPluckerItem = null;

            if (selectedItem.transform.Find("Nail").gameObject.activeSelf)
            {
                selectedItem.transform.Find("Nail").gameObject.SetActive(false);
            }
            else
            {
                selectedItem.transform.Find("Glass").gameObject.SetActive(false);
            }

            sfx.PlaySoundEffect(trayOut, .25f);

            LeanTween.moveX(tray.GetComponent<RectTransform>(), 750f, .45f).setEaseInOutBack();

            if (pluckerItemNum > 4)
            {
                selectedItem.Reset();
                nailHelp.SetActive(false);
                this.transform.GetComponent<Elephant>().ElephantSad();
                selectedItem.EnableDrag(false);

                sfx.PlaySoundEffect(completeSound);
                ps.Play();

                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);

                LeanTween.scale(selectedItem.transform.parent.Find("Tick").gameObject, Vector3.one, .75f).setEaseInOutBack().setOnComplete(() =>
                {
                    EnableNext();

                    selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                    LeanTween.cancelAll();
                });
            }

            pluckerItemNum++;

            isItemApplied = false;

        }
    }
    public void EnableBoxColliders()
    {
        selectedItem.GetComponent<BoxCollider2D>().enabled = true;
    }
    public void EnableNext()
    {
        ingNum += 1;

        if(ingNum <= ing.Length - 1)
        {
            ing[ingNum].GetComponent<Item>().EnableDrag(true);
            ing[ingNum].GetComponent<Image>().sprite = ingSprite[ingNum];
            ing[ingNum].GetComponent<Image>().SetNativeSize();
            
        }
        

    }
	
	public void AnimateFlavor()
    {
        float delay = .15f;
        int total = 0;

        for (int i = 0; i < buttons.childCount; i++)
        {
            total++;
            int landed = total;
            LeanTween.moveLocalY(buttons.GetChild(i).gameObject, -18.5f, .75f).setDelay(delay).setEaseInOutBack().setOnComplete(() =>
            {
                sfx.PlaySoundEffect(itemComming);
                // Help shows once the last button has landed.
                if (landed >= buttons.childCount)
                {
                    help.gameObject.SetActive(true);
                }
            });
            delay += .15f;
        }
       
    }
    public void LoadingBar()
	{
		progressBar.SetActive(true);

		float position = 116f * Time.deltaTime;
		progressBarFiller.anchoredPosition += new Vector2(0.0f, position);
		
		float randomPos = Random.Range(-179, 167);
		dustImage = Instantiate(dust, new Vector3(randomPos, 83f, 0f), Quaternion.identity);
		dustImage.SetActive(true);
		dustImage.transform.SetParent(dustParent, false);
		GameObject puff = dustImage;
		LeanTween.moveLocalY(dustImage, 350f, .65f).setOnComplete(()=>
		{
			Destroy(puff);
		});

		LeanTween.alpha(dustAplha, 0f, 4f).setOnComplete(()=>
		{
			dustAplha.gameObject.SetActive(false);
            sfx.PlaySoundEffect(completeSound);
            dustAplha.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
		});

		if (progressBarFiller.localPosition.y > 0f)
		{
            sfx.StopSoundEffect();
			CompleteCleaning();
		}
	}
    public void OnPointerUp()
    {
        LeanTween.pause(dustAplha.gameObject);
    }
    public void CompleteCleaning()
    {
        LTSeq seq = LeanTween.sequence(true);

        seq.append(()=> 
        {

            selectedItem.Reset();
            progressBar.SetActive(false);

            selectedItem.EnableDrag(false);
            selectedItem.GetComponent<DustRemove>().canDrag = false;
		});

		seq.append(.15f);

        seq.append(()=> 
        {
            selectedItem.Reset();

            for (int i = 0; i <= dustParent.childCount - 1; i++)
            {
                Destroy(dustParent.GetChild(i).gameObject);
            }

            selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);
            LeanTween.scale(selectedItem.transform.parent.Find("Tick").gameObject, Vector3.one, .65f).setOnComplete(() =>
            {
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                selectedItem.GetComponent<Image>().sprite = ingSprite[3];
                selectedItem.GetComponent<Image>().SetNativeSize();
            });
			
        });

        seq.append(.75f);

        seq.append(() =>
        {
            EnableNext();
			help.gameObject.SetActive(true);
			help.localPosition = new Vector2(51f, -147f);
        });
    }
    public void CheckActiveChild()
    {
        for (int i = 0; i < tweakAndGlass.childCount; i++)
        {
        }
        Invoke("CheckActiveChild", .05f);
    }
}
