/*
 * Drives one level-pack card in the menu. SetPack fills the card from a LevelPack, then either
 * locks it or loads its thumbnail, and SetPackLook adds a shadow and, for unlocked packs, a frame.
 * A tap starts the pack through SessionData or shakes a locked card. Unlocking runs a chain:
 * ShowUnlockAnim waits, _showUnlock shrinks the lock, _showHead grows the head, and
 * _indicateHeadMove bobs the head indefinitely.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackPrefab : MonoBehaviour
{

    private LevelPack pack;

    public GameObject packName;
    public GameObject lvlsCount;
    public GameObject image;
    public GameObject trophy;
    public GameObject starsPanel;
    public GameObject locked;
    public GameObject starsPanelIn;
    public GameObject frame;
    public GameObject darkDetail;
    public GameObject label;
    public GameObject head;

    void OnDestroy()
    {
        // The thumbnail and frame sprites this card loaded are released when the card is
        // destroyed.
        Resources.UnloadAsset(image.GetComponent<Image>().sprite);
        Resources.UnloadAsset(frame.GetComponent<Image>().sprite);   
    }

	public void SetPack(LevelPack pack)
	{
		this.pack = pack;

		packName.gameObject.SetActive(false);
		lvlsCount.GetComponent<Text>().text = pack.LevelsCount.ToString();
        // Turns on the first StarsLoaded children of starsPanel, so that count must not exceed the
        // panel's child count.
        _showStars(pack.StarsLoaded);

		if(pack.IsLocked)
		{
			LockPack();
		}
		else
		{
			image.GetComponent<Image>().sprite= Resources.Load<Sprite>("Levels/thumbnails/" + pack.Image);        
		}

		// The trophy stays only when the pack has all 3 stars.
		if(!_isTrophyGained())
		{
			trophy.gameObject.GetComponent<Image>().sprite = null;
			trophy.gameObject.SetActive(false);
		}
	}

	public void ButtonAction()
	{

        if (!pack.IsLocked)
        {
            // A finished pack restarts: a CurrentLevel of 10 in a 10-level pack becomes 0.
            if (pack.CurrentLevel == pack.LevelsCount)
            {
                pack.CurrentLevel = 0;
            }

            if (SessionData.Instance.LoadedPacks.ContainsKey(pack.PackName))
            {

            }
            SoundController.Instance.PlaySound(Sounds.MENU_BIG_BUTTON);
            SessionData.Instance.CurrentLevelPack = pack;
            SessionData.Instance.LastChapter = pack.ChapterId;
            // SceneSwitch passes this name to Application.LoadLevel.
            SessionData.Instance.LoadScene = "Game";
        }
        else {

            // Taps are ignored while a shake runs, so the home position is never captured
            // mid-shake.
            if (LeanTween.isTweening(gameObject))
            {
                return;
            }

            // Each update sets x to the card's place plus val, and the card goes back to its place
            // at the end.
            Vector3 trans = transform.localPosition;
            // x offset sweeps from -1.5 to 1.5 in 0.1 s and back, over 4 ping-pong loops. Updates
            // are skipped while time is paused.
            LeanTween.value(gameObject, -1.5f, 1.5f, .1f).setLoopPingPong(4).setEase(LeanTweenType.easeInCubic).setOnUpdate((float val) =>
            {
                if (Time.timeScale > 0)
                {
                    transform.localPosition = new Vector3(trans.x + val, trans.y, trans.z);
                }
            }).setOnComplete(() => transform.localPosition = trans);
        }
	}

    private void _showStars(int stars)
    {
        for(int i=0; i < stars; ++i)
        {
            starsPanel.transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    public void IndicateLastPack()
    {
        head.SetActive(true);
        _indicateHeadMove();
    }

    public void ShowStarAnim(int starsToShow)
    {
        int starsLeft = starsToShow;

        // Walks from the last star (child 2) down to the first and animates up to starsToShow
        // active stars. With three active stars and starsToShow 2, children 2 and 1 animate.
        for (int i = 2; i >= 0; --i )
        {
            if (starsPanel.transform.GetChild(i).gameObject.activeSelf && starsLeft >0)
            {
                Vector3 scale = new Vector3(0f, 0f, 1f);
               
                Image star = starsPanel.transform.GetChild(i).gameObject.GetComponent<Image>();

                // Each star takes the lock image's colour. Its scale and alpha then fall together
                // from 3 to 1.
                Color toColor = locked.GetComponent<Image>().color;


                LeanTween.value(locked, 3f, 1, 1f).setOnUpdate((float val) =>
                {

                    scale.x = val;
                    scale.y = val;
                    toColor.a = val;

                    star.transform.localScale = scale;
                    star.color = toColor;

                }).setEase(LeanTweenType.easeOutQuint);

                --starsLeft;
            }
        }
    }

    private bool _isTrophyGained()
    {
        if(pack.Stars == 3)
        {
            return true;
        }

        return false;
    }

    public void LockPack()
	{	
        // Locking clears and hides the thumbnail, frame, label, stars, count and head, so only the
        // lock image shows.
        image.GetComponent<Image>().sprite = null;
        Resources.UnloadAsset(image.gameObject.GetComponent<Image>().sprite);
		locked.gameObject.SetActive(true);

		starsPanelIn.gameObject.SetActive(false);

        image.gameObject.SetActive(false);

        frame.GetComponent<Image>().sprite = null;
        frame.gameObject.SetActive(false);
        label.GetComponent<Image>().sprite = null; 
        label.gameObject.SetActive(false);
        darkDetail.gameObject.SetActive(false);
        lvlsCount.gameObject.SetActive(false);

        head.SetActive(false);


        for (int i = 0; i < starsPanel.transform.childCount; ++i )
        {
            starsPanel.transform.GetChild(i).gameObject.GetComponent<Image>().sprite = null;
        }

		starsPanel.SetActive(false);
	}

    public void SetPackLook(int frameNb, int shadow)
    {
        // The sprite name is built from the argument; shadow 2 loads SHADOW_PATH + "s_2".
        gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(LevelPackConfig.SHADOW_PATH + "s_" + shadow);

        // Locked packs get no frame, because LockPack has hidden it.
        if (!pack.IsLocked)
        {
            frame.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(LevelPackConfig.FRAMES_PATH + "f_" + frameNb);
        }
    }

    public void ShowUnlockAnim(float delay = 0f)
    {
        locked.SetActive(true);
        head.SetActive(false);
        // Invoke runs _showUnlock by name after delay seconds.
        Invoke("_showUnlock", delay);
    }

    void _showUnlock()
    {
        SoundController.Instance.PlaySound(Sounds.WILDCARD_BOX_HIDE);
        // The lock shrinks from its current x scale to 0 while its alpha fades by the same value,
        // then _showHead runs.
        Vector3 scale = locked.transform.localScale;
        
        Color toColor = locked.GetComponent<Image>().color;


        LeanTween.value(locked, scale.x, 0f, 1f).setOnUpdate((float val) =>
        {
  
            scale.x = val;
            scale.y = val;
            toColor.a = val;
            locked.transform.localScale = scale;
            locked.GetComponent<Image>().color = toColor;

        }).setEase(LeanTweenType.easeInBack).setOnComplete(_showHead);
    }

    void _showHead()
    {
        // Stops any head tween, including the endless bob, before the head grows again.
        if (LeanTween.isTweening(head))
        {
            LeanTween.cancel(head);
        }
        head.transform.localScale = new Vector3(0f, 1f, 1f);
        head.SetActive(true);

        Image headImg = head.GetComponent<Image>();

        Color toColor = headImg.color;
        
        
        // This fade is registered on the card object, not on head, so the cancel above does not
        // stop it.
        LeanTween.value(gameObject, 0f, 1f, .15f).setOnUpdate((float val) =>
        {
            toColor.a = val;
            headImg.color = toColor;


        });

        Vector3 scale = new Vector3(0f, 0f, 1f);


        
        LeanTween.value(head, 0f, 1f, 1f).setOnUpdate((float val) =>
        {

            scale.x = val;
            scale.y = val;
            head.transform.localScale = scale;

        }).setEase(LeanTweenType.easeOutBack).setOnComplete(_indicateHeadMove);
    }

    void _indicateHeadMove()
    {
        RectTransform rect = head.transform as RectTransform;

        Vector3 trans = rect.anchoredPosition3D;


        // The head moves 17.5 units up and back, 0.6 s each way, starting after 0.75 s. The start
        // position is read when the bob begins.
        LeanTween.value(head, trans.y, trans.y + 17.5f, .6f).setOnUpdate((float val) =>
        {
            trans.y = val;
            rect.anchoredPosition3D = trans;
        }).setLoopPingPong().setDelay(.75f);
    }

}
