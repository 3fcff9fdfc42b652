/*
 * Plays the game's sound effects on request: each public Play method names one clip and hands it,
 * with a delay in seconds, to one of four coroutines. Each coroutine reads the SFXOn setting,
 * waits, and then fires the clip with PlayOneShot on its own AudioSource, so throws, grunts and
 * result music never share a source with general effects. Other scripts reach the instance through
 * SingletonBehaviour<SoundController>.instance, as ThrowArrow does.
 */
using UnityEngine;
using System.Collections;

public class SoundController : SingletonBehaviour<SoundController>
{
    /// <summary>
    /// Four sources split the clips: source takes general effects, sourceYayGerme the grunts,
    /// victoryDefeat the win and loss clips, and sourceArrowThrow the throw sounds. Each must be
    /// assigned in the Inspector, because every coroutine calls its source directly.
    /// </summary>
    [SerializeField] AudioSource source;
    [SerializeField] AudioSource sourceYayGerme;
    [SerializeField] AudioSource victoryDefeat;
    [SerializeField] AudioSource sourceArrowThrow;

    [SerializeField] AudioClip buttonClick;
    [SerializeField] AudioClip yayGerme1;
    [SerializeField] AudioClip yayGerme2;
    [SerializeField] AudioClip yayGerme3;
    [SerializeField] AudioClip yayGerme4;
    [SerializeField] AudioClip arrowThrow;
    [SerializeField] AudioClip arrowThrowFlamed;
    [SerializeField] AudioClip arrowThrowStrong;
    [SerializeField] AudioClip arrowPenetrate;
    [SerializeField] AudioClip arrowFireSound;
    [SerializeField] AudioClip arrowCrack;
    [SerializeField] AudioClip hitHead;
    [SerializeField] AudioClip hitBody;
    [SerializeField] AudioClip hitBody2;
    [SerializeField] AudioClip hitLeg;
    [SerializeField] AudioClip hitLeg2;
    [SerializeField] AudioClip hitHeadSaman;
    [SerializeField] AudioClip hitBodySaman;
    [SerializeField] AudioClip hitLegSaman;
    [SerializeField] AudioClip disappearSaman;
    [SerializeField] AudioClip helmetDown;
    [SerializeField] AudioClip deathEnemy;
    [SerializeField] AudioClip deathPlayer;
    [SerializeField] AudioClip bloodSquirt;
    [SerializeField] AudioClip potionShatter;
    [SerializeField] AudioClip coinCaseSound;
    [SerializeField] AudioClip buyItem;
    [SerializeField] AudioClip couldNotBuyItem;
    [SerializeField] AudioClip shieldSound;
    [SerializeField] AudioClip victory;
    [SerializeField] AudioClip campaignVictory;
    [SerializeField] AudioClip defeat;
    [SerializeField] AudioClip campaignDefeat;
    [SerializeField] AudioClip countDown;
    [SerializeField] AudioClip diamondSpend;
    [SerializeField] AudioClip diamondBuy;
    [SerializeField] AudioClip mapCollectCoin;

    [SerializeField] AudioClip dragonFlame;
    [SerializeField] AudioClip dragonHeadshot;
    [SerializeField] AudioClip dragonDeath;

    void Start()
    {
        // Keeping the object across scene loads also keeps its pending coroutines alive, since
        // Unity stops a component's coroutines when its GameObject is deactivated or destroyed; a
        // sound delayed before a load can still play after it.
        DontDestroyOnLoad(gameObject);
        // Source volume scales every PlayOneShot on this source, so grunts play at 70 percent of
        // clip level; setting it here overrides the Inspector value.
        sourceYayGerme.volume = 0.7f;
    }

    public void PlayButtonClickSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(buttonClick, waitTime));
    }

    /// <summary>
    /// Grunts go through _PlaySoundGerme, which drops a new one while sourceYayGerme is still busy.
    /// </summary>
    public void PlayYayGerme1Sound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundGerme(yayGerme1, waitTime));
    }

    public void PlayYayGerme2Sound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundGerme(yayGerme2, waitTime));
    }

    public void PlayYayGerme3Sound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundGerme(yayGerme3, waitTime));
    }

    public void PlayYayGerme4Sound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundGerme(yayGerme4, waitTime));
    }

    /// <summary>
    /// Throw clips play on sourceArrowThrow, so that source's own Inspector settings apply to them
    /// and not to the general effects.
    /// </summary>
    public void PlayArrowThrowSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundArrowThrow(arrowThrow, waitTime));
    }

    public void PlayArrowThrowFlamedSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundArrowThrow(arrowThrowFlamed, waitTime));
    }

    public void PlayArrowThrowStrongSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundArrowThrow(arrowThrowStrong, waitTime));
    }

    public void PlayArrowPenetrateSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(arrowPenetrate, waitTime));
    }

    /// <summary>
    /// This method and others with no default, such as the Saman and dragon ones, need the caller
    /// to pass a delay, even 0.
    /// </summary>
    public void PlayArrowFireIdleSound(float waitTime)
    {
        StartCoroutine(_PlaySound(arrowFireSound, waitTime));
    }

    public void PlayArrowCrackSound(float waitTime)
    {
        StartCoroutine(_PlaySound(arrowCrack, waitTime));
    }

    public void PlayHitHeadSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(hitHead, waitTime));
    }

    public void PlayHitBodySound(float waitTime = 0f)
    {
        // Random.value lies in [0, 1], so values below 0.5 pick hitBody and the rest hitBody2,
        // giving each clip about even odds per hit; the leg sound uses the same split.
        if (Random.value < 0.5f)
        {
            StartCoroutine(_PlaySound(hitBody, waitTime));
        }
        else
        {
            StartCoroutine(_PlaySound(hitBody2, waitTime));
        }
    }

    public void PlayHitLegSound(float waitTime = 0f)
    {
        if (Random.value < 0.5f)
        {
            StartCoroutine(_PlaySound(hitLeg, waitTime));
        }
        else
        {
            StartCoroutine(_PlaySound(hitLeg2, waitTime));
        }
    }

    public void PlayHitHeadSamanSound(float waitTime)
    {
        StartCoroutine(_PlaySound(hitHeadSaman, waitTime));
    }

    public void PlayHitBodySamanSound(float waitTime)
    {
        StartCoroutine(_PlaySound(hitBodySaman, waitTime));
    }

    public void PlayHitLegSamanSound(float waitTime)
    {
        StartCoroutine(_PlaySound(hitLegSaman, waitTime));
    }

    public void PlayDisappearSamanSound(float waitTime)
    {
        StartCoroutine(_PlaySound(disappearSaman, waitTime));
    }

    public void PlayHelmetDownSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(helmetDown, waitTime));
    }

    public void PlayDeathEnemySound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(deathEnemy, waitTime));
    }

    public void PlayDeathPlayerSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(deathPlayer, waitTime));
    }

    public void PlayBloodSquirtSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(bloodSquirt, waitTime));
    }

    public void PlayPotionShatterSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(potionShatter, waitTime));
    }

    public void PlayCoinCaseHitSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(coinCaseSound, waitTime));
    }

    public void PlayBuyItemSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(buyItem, waitTime));
    }

    public void PlayDiamondBuy(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(diamondBuy, waitTime));
    }

    public void PlayDiamondSpend(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(diamondSpend, waitTime));
    }

    public void PlayMapCollectCoin(float waitTime)
    {
        StartCoroutine(_PlaySound(mapCollectCoin, waitTime));
    }

    public void PlayNotHaveEnoughCoin4ItemSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(couldNotBuyItem, waitTime));
    }

    public void PlayShieldActiveSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(shieldSound, waitTime));
    }

    public void PlayCountDownSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(countDown, waitTime));
    }

    /// <summary>
    /// Win and loss clips go to victoryDefeat so StopVictoryDefeatSound can halt them without
    /// touching other effects.
    /// </summary>
    public void PlayVictorySound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundVictory(victory, waitTime));
    }

    public void PlayCampaignVictorySound(float waitTime)
    {
        StartCoroutine(_PlaySoundVictory(campaignVictory, waitTime));
    }

    public void PlayDefeatSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundVictory(defeat, waitTime));
    }

    public void PlayCampaignDefeatSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundVictory(campaignDefeat, waitTime));
    }

    public void PlayDragonFlameSound(float waitTime)
    {
        StartCoroutine(_PlaySound(dragonFlame, waitTime));
    }

    public void PlayDragonHeadshotSound(float waitTime)
    {
        StartCoroutine(_PlaySound(dragonHeadshot, waitTime));
    }

    public void PlayDragonDeathSound(float waitTime)
    {
        StartCoroutine(_PlaySound(dragonDeath, waitTime));
    }

    IEnumerator _PlaySound(AudioClip ac, float waitTime)
    {
        // The setting is read before the wait, so the sound follows its value at call time: with
        // waitTime 2, turning effects off one second in does not cancel it. Only the value 1
        // plays; any other stored value mutes. Even with waitTime 0 the clip plays after the
        // coroutine's yield, not inside the Play call.
        int sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
        yield return new WaitForSeconds(waitTime);
        if (sfxOn == 1)
        {
            // PlayOneShot layers the clip over whatever source is already playing, so rapid hits
            // overlap instead of restarting each other.
            source.PlayOneShot(ac);
        }
    }

    IEnumerator _PlaySoundArrowThrow(AudioClip ac, float waitTime)
    {
        int sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
        yield return new WaitForSeconds(waitTime);
        if (sfxOn == 1)
        {
            sourceArrowThrow.PlayOneShot(ac);
        }
    }

    IEnumerator _PlaySoundGerme(AudioClip ac, float waitTime)
    {
        int sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
        yield return new WaitForSeconds(waitTime);
        // While sourceYayGerme reports it is playing, a new grunt is skipped, not queued, so quick
        // bow-stage changes give one grunt instead of a pile.
        if (sfxOn == 1 && !sourceYayGerme.isPlaying)
        {
            sourceYayGerme.PlayOneShot(ac);
        }
    }

    IEnumerator _PlaySoundVictory(AudioClip ac, float waitTime)
    {
        int sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
        yield return new WaitForSeconds(waitTime);
        if (sfxOn == 1)
        {
            victoryDefeat.PlayOneShot(ac);
        }
    }

    public void StopVictoryDefeatSound()
    {
        // Stop acts on the whole victoryDefeat source; a result clip still waiting out its delay
        // is not cancelled and plays later.
        victoryDefeat.Stop();
    }
}
