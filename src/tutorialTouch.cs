/*
 * Makes a UI piece that the player drags onto a target slot, and advances the tutorial each time
 * it lands. OnTriggerEnter2D raises the static counttutorial, shared with TutorialManager, and
 * plays that step's effect. The timed method wait then shows the new step's panel and hint and
 * clears Istouch so dragging can resume. Between drags the Anim coroutine pulses the piece's
 * scale. After step 8, Waittutorial8 calls TutorialManager.OnOpenCanvas, which resets the index to
 * 0 and restarts the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Spine.Unity;

public class tutorialTouch : MonoBehaviour
{
    public static tutorialTouch Instance=null;
   
    /// <summary>
    /// Static, so shared by every piece. It is set on a landing and cleared only by wait. While it
    /// is set, no piece follows the pointer or snaps home on release.
    /// </summary>
    private static bool Istouch;

    bool IsOnMouseDrag;
    /// <summary>
    /// Captured in OnEnable. The piece returns here on release and on disable.
    /// </summary>
    Vector2 mainPOs;
    public GameObject slt1;
      public GameObject slt2;
    /// <summary>
    /// Being static, the step survives this object being disabled and re-enabled.
    /// </summary>
    public static int counttutorial;
    GameObject g1;
    private bool IsStoprotate;
    private float scaleX = 0.8f;
    private float scaleY = 0.8f;
   
   
    private float duration = 0.8f;
    /// <summary>
    /// Anim replaces this with a fresh enumerator on every cycle, so it refers to the pulse cycle
    /// now running.
    /// </summary>
    IEnumerator coroutine;
    IEnumerator coroutineTutorials;
    IEnumerator coroutineTutorials8;
    public bool Isanimation;

    public static bool IsSkip;
    GameObject t1;
    GameObject t8;
    GameObject t7;
   void Awake()
    {
        Instance=this;
    }
    void Start()
    {
        
    }
    /// <summary>
    /// The home position is wherever the piece sits when it is enabled. OnSkipDisable hides the
    /// current hint five seconds after enabling, and only step 0 is shown directly here.
    /// </summary>
    void OnEnable()
    {
         StartCoroutine("OnSkipDisable");
        coroutine = Anim();
        coroutineTutorials = Waittutorial7();
        coroutineTutorials8 = Waittutorial8();
        StartCoroutine(coroutine);
        mainPOs = transform.position;
        Debug.Log("counttutorial:- "+counttutorial);
        if (counttutorial==0)
        {
             TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(true);
            TutorialManager.Instance.Alltutorial[counttutorial].SetActive (true);
        }
        
    }
     /// <summary>
     /// Reads the index as it stands after the five seconds, not as it was at enable time. Steps 5
     /// and 7 are left alone, and an index of 8 or more matches no branch.
     /// </summary>
     IEnumerator OnSkipDisable()
    {
         yield return new WaitForSeconds (5);
             if (counttutorial==0)
        {
            TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(false);
           
        }
        else if(counttutorial==1)
        {
           
                TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(false);
            
        }
        else if(counttutorial==2)
        {
           
                TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(false);
            
        }
        else if(counttutorial==3)
        {
            
                TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(false);
            
        }
        else if(counttutorial==4)
        {
          
                TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(false);
            
        }
      else if(counttutorial==5)
      {
          yield break;
      }
      else if(counttutorial==6)
      {
       
                TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(false);
            
      }
       else if(counttutorial==7)
      {
      }
    }
    /// <summary>
    /// Holds IsSkip true for five seconds, then clears it.
    /// </summary>
    IEnumerator waitskip()
    {
        IsSkip=true;
         yield return new WaitForSeconds (5);
        IsSkip=false;
    }
    /// <summary>
    /// A press hides the current hint at once instead of waiting for OnSkipDisable. Steps 5 and 7
    /// have no hint to hide, so the press hides a scene object instead. It hides a second one once
    /// Onskip6 or Onskip8 has set IsmoushDown.
    /// </summary>
    void OnMouseDown()
    {
         transform.localScale = new Vector3 (1f,1f,1f);

    
           if (counttutorial==0)
        {
           
                TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(false);
                
            
        }
        else if(counttutorial==1)
        {
        
                 TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(false);
            
        }
        else if(counttutorial==2)
        {
           
                 TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(false);
            
        }
        else if(counttutorial==3)
        {
         
                 TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(false);
            
        }
        else if(counttutorial==4)
        {
            
                 TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(false);
            
        }
      else if(counttutorial==5)
      {
               TutorialManager.Instance.alldestory[9].SetActive(false);
               if (TutorialManager.Instance.IsmoushDown)
               {
                     TutorialManager.Instance.alldestory[10].SetActive(false);

               }
                
      }
      else if(counttutorial==6)
      {
                TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(false);
            
      }
       else if(counttutorial==7)
      {
           
                 TutorialManager.Instance.alldestory[8].SetActive(false);
                  if (TutorialManager.Instance.IsmoushDown)
               {
                       TutorialManager.Instance.alldestory[11].SetActive(false);

               }
            
      }
        
    }
    void OnMouseDrag()
    {
         transform.localScale = new Vector3 (1f,1f,1f);
        StopCoroutine(coroutine);
        // The z that ScreenToWorldPoint returns is replaced by a fixed -2. SetAsLastSibling makes
        // the piece draw last among its UI siblings.
        if(!Istouch)
        {
            Vector3 temp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            temp.z = -2.0f;
            transform.position = temp;
               GetComponent<Animation> ().Play ("sel_animation");
                 gameObject.transform.SetAsLastSibling();
        }
    }
    /// <summary>
    /// Tweens the scale to 0.8 and back to 1, taking 0.8 s each way, then starts a fresh copy of
    /// itself. One cycle takes 1.6 s, and the loop runs until it is stopped.
    /// </summary>
    IEnumerator Anim()
    {
        Vector3 temp = new Vector3(scaleX, scaleY, 1.0f);
        gameObject.transform.DOScale(temp, duration);
        yield return new WaitForSeconds(duration);
        gameObject.transform.DOScale(Vector3.one, duration);
        yield return new WaitForSeconds(duration);
        coroutine = Anim();
        StartCoroutine(coroutine);

    }
    /// <summary>
    /// Only a release that did not land sends the piece home with zero rotation and resumes the
    /// pulse. After a landing, Istouch keeps the piece on the slot.
    /// </summary>
    void OnMouseUp()
    {
        IsOnMouseDrag = true;
        if(!Istouch)
        {
            gameObject.GetComponent<BoxCollider2D>().enabled=true;
                gameObject.GetComponent<Animation> ().Stop ("sel_animation");
            this.transform.position = mainPOs;
            transform.rotation= Quaternion.Euler(new Vector3(0, 0,0));
            StopCoroutine(coroutine);
            StartCoroutine(coroutine);
        }
    }
    /// <summary>
    /// The collider's Image is enabled and then disabled two lines later, so it ends disabled. The
    /// index is raised before the branches, so the first landing runs the counttutorial == 1 case.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        col.GetComponent<Image>().enabled = true;
        Istouch = true;
          transform.localScale = new Vector3 (1f,1f,1f);
        col.GetComponent<Image>().enabled = false;
        transform.position = col.transform.position;
        transform.rotation= Quaternion.Euler(new Vector3(0, 0,0));
        gameObject.GetComponent<Animation> ().Stop ("sel_animation");
        // Default hand-off to the next step after 4 s. Steps 5 to 7 cancel it for their own, so wait
        // runs once.
        Invoke("wait", 4f);
        counttutorial++;
        if (counttutorial == 1)
        {
          
                       
            // Steps 1 to 4 use sprite all_T_Image[step - 1]; for example, step 3 uses entry 2.
            // They then spin the piece and both slots.
            gameObject.GetComponent<Image>().sprite = TutorialManager.Instance.all_T_Image[0];

                 StartCoroutine(waitrotate());
        }
        
        if (counttutorial == 2)
        {
            gameObject.GetComponent<Image>().sprite = TutorialManager.Instance.all_T_Image[1];
             StartCoroutine(waitrotate());

        }

        if (counttutorial == 3)
        {
           gameObject.GetComponent<Image>().sprite = TutorialManager.Instance.all_T_Image[2];
             StartCoroutine(waitrotate());
           
        }

        if (counttutorial == 4)
        {
             gameObject.GetComponent<Image>().sprite = TutorialManager.Instance.all_T_Image[3];
            StartCoroutine(waitrotate());

        }
        else if(counttutorial == 5)
        {
            gameObject.GetComponent<Image>().enabled = false;
           
            // Step 5 spawns the bomb effect under alldestory[4] and hides the piece and slt2. slt1
            // comes back after 1 s, and the hand-off to the next step moves from 4 s to 3 s.
            t1 = Instantiate(TutorialManager.Instance.bombblast.gameObject, TutorialManager.Instance.alldestory[4].transform.position, transform.rotation);
      
            t1.transform.parent = TutorialManager.Instance.alldestory[4].gameObject.transform;
            
            slt2.gameObject.GetComponent<Image>().enabled = false;

            Invoke("wait_bomb",1f);
            CancelInvoke("wait");
            Invoke("wait",3f);
        }
        else if(counttutorial == 6)
        {
           gameObject.GetComponent<Image>().enabled = false;
           slt2.gameObject.GetComponent<Image>().enabled = false;
            slt1.gameObject.GetComponent<Image>().enabled = true;

            StartCoroutine(wait_Particle());
       
        }
        else if(counttutorial == 7)
        {
           gameObject.GetComponent<Image>().enabled = false;
              slt1.gameObject.GetComponent<Image>().enabled = false;
             
            t7 = Instantiate(TutorialManager.Instance.tutorial7particle.gameObject, TutorialManager.Instance.alldestory[5].transform.position, transform.rotation);
      
            t7.transform.parent = TutorialManager.Instance.alldestory[5].gameObject.transform;
            StartCoroutine("Waittutorial7");
        }
        else if(counttutorial == 8)
        {
            gameObject.GetComponent<Image>().enabled = false;
             slt1.gameObject.GetComponent<Image>().enabled = false;
                   

              t8 = Instantiate(TutorialManager.Instance.tutorial8particle.gameObject, TutorialManager.Instance.alldestory[6].transform.position, transform.rotation);
      
          t8.transform.parent = TutorialManager.Instance.alldestory[6].gameObject.transform;
              StartCoroutine("Waittutorial8");
        }
        
    }
      /// <summary>
      /// The pulse is stopped first so no new scale cycle starts during the spin. Quarter-turns
      /// start at 0.5, 1.5, 2.5 and 3.5 s and each lasts 0.5 s, so the last one ends at 4.0 s, the
      /// moment the default wait fires.
      /// </summary>
      IEnumerator waitrotate()
        {
             StopCoroutine(coroutine);
                  yield return new WaitForSeconds (0.5f);
                slt1.transform.DORotate(new Vector3(0, 0,90), 0.5f, RotateMode.Fast);
                  slt2.transform.DORotate(new Vector3(0, 0,90), 0.5f, RotateMode.Fast);
                  transform.DORotate(new Vector3(0, 0,90), 0.5f, RotateMode.Fast);
                    yield return new WaitForSeconds (1f);
                      transform.DORotate(new Vector3(0, 0,180), 0.5f, RotateMode.Fast);
                slt1.transform.DORotate(new Vector3(0, 0,180), 0.5f, RotateMode.Fast);
                  slt2.transform.DORotate(new Vector3(0, 0,180), 0.5f, RotateMode.Fast);
                     yield return new WaitForSeconds (1f);
                      transform.DORotate(new Vector3(0,0,270), 0.5f, RotateMode.Fast);
                 slt1.transform.DORotate(new Vector3(0, 0,270), 0.5f, RotateMode.Fast);
                  slt2.transform.DORotate(new Vector3(0, 0,270), 0.5f, RotateMode.Fast);
                   yield return new WaitForSeconds (1f);
                      transform.DORotate(new Vector3(0,0,360), 0.5f, RotateMode.Fast);
                 slt1.transform.DORotate(new Vector3(0, 0,360), 0.5f, RotateMode.Fast);
                  slt2.transform.DORotate(new Vector3(0, 0,360), 0.5f, RotateMode.Fast);

        }
    void wait_bomb()
    {
            slt1.gameObject.GetComponent<Image>().enabled = true;
    }
    /// <summary>
    /// Three targets are cleared one after another. Effects spawn at 0.5, 2.0 and 3.5 s after the
    /// landing, and each target's Image is hidden as its effect appears. Rescheduling at 3.5 s
    /// comes before the default 4 s call, which moves the hand-off to 6.5 s.
    /// </summary>
    IEnumerator wait_Particle()
    {
        yield return new WaitForSeconds(0.5f);
          GameObject t1= Instantiate(TutorialManager.Instance.tutorial6particle[0].gameObject, TutorialManager.Instance.tutorial6[0].gameObject.transform.position, transform.rotation);
      
            t1.transform.parent = TutorialManager.Instance.tutorial6[0].gameObject.transform;
        TutorialManager.Instance.tutorial6[0].GetComponent<Image>().enabled = false;
         yield return new WaitForSeconds(1.5f);
       GameObject  t2= Instantiate(TutorialManager.Instance.tutorial6particle[0].gameObject, TutorialManager.Instance.tutorial6[1].transform.position, transform.rotation);
      
            t2.transform.parent = TutorialManager.Instance.tutorial6[1].gameObject.transform;
        
        TutorialManager.Instance.tutorial6[1].GetComponent<Image>().enabled = false;
         yield return new WaitForSeconds(1.5f);
        GameObject  t3= Instantiate(TutorialManager.Instance.tutorial6particle[0].gameObject, TutorialManager.Instance.tutorial6[2].transform.position, transform.rotation);
      
            t3.transform.parent = TutorialManager.Instance.tutorial6[2].gameObject.transform;
        TutorialManager.Instance.tutorial6[2].GetComponent<Image>().enabled = false;
        
        CancelInvoke("wait");
        Invoke("wait", 3f);
            
    }
    /// <summary>
    /// Cancels the default wait at 2 s, before its 4 s mark, and moves the hand-off to 3.5 s after
    /// the landing.
    /// </summary>
    IEnumerator Waittutorial7()
    {
        yield return new WaitForSeconds(2f);
        slt2.gameObject.GetComponent<Image>().enabled = true;
        CancelInvoke("wait");
        Invoke("wait",1.5f);
    }
    /// <summary>
    /// At 1 s the effect is destroyed and slt2 is shown, and at 3 s OnOpenCanvas resets the index
    /// to 0. The default wait from the landing is not cancelled, so it still fires at 4 s with
    /// index 0, clearing Istouch and showing step 0 again.
    /// </summary>
    IEnumerator Waittutorial8()
    {
        Debug.Log("dejhifhefhrretertertfhief0");
     
               yield return new WaitForSeconds (1f);
                Destroy(t8.gameObject);
                             slt2.gameObject.GetComponent<Image>().enabled = true;
                yield return new WaitForSeconds(2f);
            TutorialManager.Instance.OnOpenCanvas();
             
             slt1.gameObject.GetComponent<Image>().enabled = true;
        slt2.gameObject.GetComponent<Image>().enabled = false;
            
    }
    
    /// <summary>
    /// Hides the Image of the collider the piece leaves.
    /// </summary>
    void OnTriggerExit2D(Collider2D col)
    {
        
        col.GetComponent<Image>().enabled = false;
    }
  /// <summary>
  /// Public and called through Invoke by name. It clears Istouch so dragging works again, hides
  /// panels 0 to 6, then shows the current step. Panel 7 is outside the loop, and an index of 8 or
  /// more matches no branch.
  /// </summary>
  public  void wait()
    {
        Istouch = false;
       
        for (int i = 0; i < 7; i++)
        {
            TutorialManager.Instance.Alltutorial[i].SetActive(false);
        }
       if (counttutorial==0)
        {
            TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(true);
            TutorialManager.Instance.Alltutorial[counttutorial].SetActive (true);
        }
        else if(counttutorial==1)
        {
            TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(true);
            TutorialManager.Instance.Alltutorial[counttutorial].SetActive (true);
        }
        else if(counttutorial==2)
        {
        TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(true);
            TutorialManager.Instance.Alltutorial[counttutorial].SetActive (true);
        }
        else if(counttutorial==3)
        {
             TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(true);
            TutorialManager.Instance.Alltutorial[counttutorial].SetActive (true);
        }
        else if(counttutorial==4)
        {
             TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(true);
            TutorialManager.Instance.Alltutorial[counttutorial].SetActive (true);
        }
      else if(counttutorial==5)
      {
            TutorialManager.Instance.Alltutorial[counttutorial].SetActive (true);
      }
        else if(counttutorial==6)
      {
            
                TutorialManager.Instance.AllSkipScreen[counttutorial].SetActive(true);
            TutorialManager.Instance.Alltutorial[counttutorial].SetActive (true);
      }
         else if(counttutorial==7)
      {
             TutorialManager.Instance.Alltutorial[counttutorial].SetActive (true);
      }

    }
    /// <summary>
    /// Puts the piece back at its home position, makes it visible and clears IsmoushDown. It then
    /// sets the slot images according to the step. At step 6 it also re-enables alldestory[9] and
    /// the three target images that wait_Particle hid.
    /// </summary>
    void OnDisable()
    {
        coroutine = Anim();
        coroutineTutorials = Waittutorial7();
        StopCoroutine("waitskip");
        StopCoroutine(coroutine);
        transform.position = mainPOs;
        GetComponent<Image>().enabled = true;
         TutorialManager.Instance.IsmoushDown=false;
         StopCoroutine(coroutineTutorials);
         StopCoroutine(coroutineTutorials8);
            if (counttutorial == 5)
        {
              slt2.gameObject.GetComponent<Image>().enabled = true;
               slt1.gameObject.GetComponent<Image>().enabled = false;
        }
        else if(counttutorial == 6)
        {
            TutorialManager.Instance.alldestory[9].SetActive(true);
           TutorialManager.Instance.tutorial6[0].GetComponent<Image>().enabled = true;
    TutorialManager.Instance.tutorial6[1].GetComponent<Image>().enabled = true;
    TutorialManager.Instance.tutorial6[2].GetComponent<Image>().enabled = true;
           slt2.gameObject.GetComponent<Image>().enabled = true;
               slt1.gameObject.GetComponent<Image>().enabled = false;
        }
        else if(counttutorial == 7)
        {
             slt1.gameObject.GetComponent<Image>().enabled = true;
               slt2.gameObject.GetComponent<Image>().enabled = false;
        }
    }
}
