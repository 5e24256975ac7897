/*
 * A collectible coin that starts by showing its silver sprite and removes itself in replays, in
 * arena mode, or when the level's stars already have star2Coins set. On its first call, PickedUp
 * returns true, untags the coin, plays a click sound and particles, and starts FadeOut, which
 * destroys the object one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Coin : MonoBehaviour {

    public GameObject goldCoin;
    public GameObject silverCoin;

    bool alreadyPickedUp = false;
    bool fadedAF = false;

    SpriteRenderer myRenderer;

    public DG.Tweening.Ease fade = DG.Tweening.Ease.InQuad;

	// Use this for initialization
	void Start ()
    {
        LevelStars stars = SingletonBase<LoadManager>.Instance.currentSceneData.levelPlay.GetLevelStars();
        if (LevelLifecycleManager.IsReplay() 
            || SingletonBase<LoadManager>.Instance.currentSceneData.playMode == PlayMode.Arena
            || (stars != null && stars.star2Coins))
        {
            Destroy(this.gameObject);
            return;
        }

        goldCoin.SetActive(false);
        silverCoin.SetActive(true);

        myRenderer = silverCoin.GetComponent<SpriteRenderer>();

        this.gameObject.GetComponent<ParticleSystem>().Stop();
    }
	
    public bool PickedUp()
    {
        // Later calls return false, so a caller can tell a repeat pickup from the first one.
        if (alreadyPickedUp)
            return false;

        alreadyPickedUp = true;
        this.tag = TAGS.UNTAGGED;

        if (!fadedAF)
        {
            fadedAF = true;
            StartCoroutine(FadeOut());

            SoundManager.Play(SoundEventType.Click);
            this.gameObject.GetComponent<ParticleSystem>().Play();
        }

        return true;
    }

    IEnumerator FadeOut()
    {
        myRenderer.DOFade(0.0f, 0.0f).SetUpdate(false);

        yield return new WaitForSeconds(1.0f);

        Destroy(this.gameObject);
    }
}
