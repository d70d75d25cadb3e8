/*
 * Holds the game's sound clips and three audio sources as one instance that survives scene loads
 * and that other scripts reach through the static Instance. Awake keeps the first copy, then binds
 * the source on this object and two more found by child name. The card-sound methods map a value
 * from 0 to 3 to a clip, put it on the main source and play it, so each new sound replaces
 * whatever that source was playing.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    [Header("SFX in general")]
    public AudioClip ButtonSFX;
    public AudioClip SwipeSFX;
    public AudioClip notificationSFX;
    public AudioClip coinsSFX;
    public AudioClip yourTurnSFX;
    public AudioClip swordAttackSFX;

    [Header("SFX for Emoticons")]
    public AudioClip AngryEmotiConSFX;
    public AudioClip HappyEmoticonSFX;
    public AudioClip CongratsEmoticonSFX;

    [Header("SFX for NormalCard")]
    public AudioClip chickenSFX;
    public AudioClip skeletonSFX;
    public AudioClip rabitSFX;
    public AudioClip sharkSFX;

    [Header("SFX for SpecialCard")]
    public AudioClip holeSFX;
    public AudioClip bombSFX;
    public AudioClip boxSFX;
    public AudioClip thunderSFX;

    [Header("SFX for Result")]
    public AudioClip inMatchWin;
    public AudioClip inMatchLose;
    public AudioClip victory;
    public AudioClip lose;
    public AudioClip draw;

    [Header("MusicClips")]

   
    public AudioClip mainScreenMusic;
    public AudioClip gamePlayMusic;

    [Space]
    public AudioSource audioSource;
    public AudioSource audioSourceSecondary;
    public AudioSource audioSourceMusic;

    [Space]
    public bool IsMusic;
    public bool IsSound;


    void Awake()
    {


        // Only the first instance keeps the static reference; a later copy is removed so callers
        // keep using the first.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(this);
        }


        audioSource = GetComponent<AudioSource>();
        // These lookups need children named exactly AudioSourceSecondary and AudioSourceMusic; if
        // either is missing, Find returns null and GetComponent on it throws.
        audioSourceSecondary = transform.Find("AudioSourceSecondary").GetComponent<AudioSource>();
        audioSourceMusic = transform.Find("AudioSourceMusic").GetComponent<AudioSource>();
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }


    /// <summary>
    /// CardInteractionNormal passes its cardValue cast to int, so the case order (0 chicken, 1
    /// rabit, 2 shark, 3 skeleton) must match that enum's order; any other value only logs.
    /// </summary>
    public void NormalCardSFX(int index)
    {
        switch (index)
        {
            case 0:
                audioSource.clip = chickenSFX;
                audioSource.Play();
                break;
            case 1:
                audioSource.clip = rabitSFX;
                audioSource.Play();
                break;
            case 2:
                audioSource.clip = sharkSFX;
                audioSource.Play();
 
                break;
            case 3:
                audioSource.clip = skeletonSFX;
                audioSource.Play();
               
                break;
            default:
                Debug.Log("no sfx ");
                break;
        }
    }

    /// <summary>
    /// Same pattern for special cards: 0 bomb, 1 thunder, 2 box, 3 hole.
    /// </summary>
    public void SpecialCardSFX (int index)
    {
        switch (index)
        {
            case 0:
                audioSource.clip = bombSFX;
                audioSource.Play();
                break;
            case 1:
                audioSource.clip = thunderSFX;
                audioSource.Play();
                break;
            case 2:
                audioSource.clip = boxSFX;
                audioSource.Play();

                break;
            case 3:
                audioSource.clip = holeSFX;
                audioSource.Play();

                break;
            default:
           
                Debug.Log("no sfx ");
                break;
        }
    }
}
