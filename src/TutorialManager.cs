/*
 * Shows and hides the steps of a numbered tutorial, keyed by the shared static index
 * tutorialTouch.counttutorial. Each step pairs a panel in Alltutorial with a skip hint in
 * AllSkipScreen at the same index. OnOpenCanvas restarts at step 0, OnSkip advances one step, and
 * OncloseCanvas re-shows the current step. Onskip6 and Onskip8 hide the hints of steps 5 and 7
 * after a delay. The other serialized references are read by tutorialTouch, which reaches them
 * through the static Instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Spine.Unity;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check, so the last instance to wake is the one tutorialTouch
    /// reaches.
    /// </summary>
    public static TutorialManager Instance;
    [Header ("All Tutorial Object")]
    public GameObject[] Alltutorial;
    [Header ("tutorial(5,6,7,8) Animation")]
    public SkeletonAnimation bombblast;
    public SkeletonAnimation[]tutorial6particle;
    public SkeletonAnimation tutorial7particle;
    public SkeletonAnimation tutorial8particle;
    [Header ("Wins Image Drop")]
    public Sprite[] all_T_Image;
    [Header ("Auto skip Tutorials")]
    public GameObject[] AllSkipScreen;
    [Header ("Other")]
    public GameObject tutorial8image;
    /// <summary>
    /// Indexed scene objects used by both classes. Entries 0 to 2 are set the opposite way to entry
    /// 3 on open and close, and 4 to 6 anchor the effects spawned in steps 5, 7 and 8. Entries 8 to
    /// 11 are hidden by taps in steps 5 and 7.
    /// </summary>
    public GameObject[] alldestory;
    public GameObject[] tutorial6;
    /// <summary>
    /// Set by Onskip6 and Onskip8 and cleared in tutorialTouch.OnDisable. While it is set, a tap in
    /// step 5 or 7 also hides alldestory[10] or [11].
    /// </summary>
    public bool IsmoushDown;
    void Awake()
    {
        Instance=this;
    }

    void Start()
    {
      
    }
    /// <summary>
    /// Closing the canvas re-shows the hint and step for the current index so the player resumes
    /// where they left off. Steps 5 and 7 show nothing here, nor does an index of 8 or more.
    /// </summary>
    public void OncloseCanvas()
    {
        // Hint 0 is switched on whatever the index, so at index 3 both hint 0 and hint 3 end up
        // visible.
        AllSkipScreen[0].SetActive(true);
        alldestory[3].SetActive(true);
        alldestory[0].SetActive(false);
        alldestory[1].SetActive(false);
        alldestory[2].SetActive(false);
          if (tutorialTouch.counttutorial==0)
        {
            AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==1)
        {
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
                Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==2)
        {
          
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
                Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==3)
        {
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
                Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==4)
        {
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
                Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
      else if(tutorialTouch.counttutorial==5)
      {
      }
      else if(tutorialTouch.counttutorial==6)
      {
          
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
                Alltutorial[tutorialTouch.counttutorial].SetActive (true);
      }
       else if(tutorialTouch.counttutorial==7)
      {
      }
       else if(tutorialTouch.counttutorial < Alltutorial.Length)
      {
                // An index of 8 or more lands here and shows a step only when Alltutorial has more
                // than eight entries, and AllSkipScreen then needs at least as many.
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
                Alltutorial[tutorialTouch.counttutorial].SetActive (true);
      }

         
    }
    /// <summary>
    /// The shared index is set to 0 before any branch is tested, so only the step 0 branch below
    /// can run. All eight panels are hidden first: the loop covers 0 to 6 and entry 7 is cleared on
    /// its own.
    /// </summary>
    public void OnOpenCanvas()
    {
        tutorialTouch.counttutorial=0;
        alldestory[0].SetActive(true);
        alldestory[1].SetActive(true);
        alldestory[2].SetActive(true);
        alldestory[3].SetActive(false);
                Alltutorial[7].SetActive(false);
        alldestory[8].gameObject.SetActive(true);
          alldestory[7].gameObject.SetActive(false);
        
        for (int i = 0; i < 7; i++)
        {
            Alltutorial[i].SetActive(false);
        }
        if (tutorialTouch.counttutorial==0)
        {
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==1)
        {
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==2)
        {
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==3)
        {
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==4)
        {
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==5)
        {
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==6)
        {
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==7)
        {
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        
        
    }
    /// <summary>
    /// The index is raised with no upper bound. Steps 5 and 7 show only their panel and no hint.
    /// Past 7 no branch matches, so every panel stays hidden.
    /// </summary>
    public void OnSkip()
    {
       
        tutorialTouch.counttutorial++;
         
        // Hides steps 0 to 7 before showing the new one, so only one step is visible at a time.
        for (int i = 0; i < 8; i++)
        {
            Alltutorial[i].SetActive(false);
        }
       if (tutorialTouch.counttutorial==0)
        {
            AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==1)
        {
            AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==2)
        {
   AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==3)
        {
              AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
        else if(tutorialTouch.counttutorial==4)
        {
              AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
        }
      else if(tutorialTouch.counttutorial==5)
      {
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
      }
        else if(tutorialTouch.counttutorial==6)
      {
            
                AllSkipScreen[tutorialTouch.counttutorial].SetActive(true);
            Alltutorial[tutorialTouch.counttutorial].SetActive (true);
      }
         else if(tutorialTouch.counttutorial==7)
      {
             Alltutorial[tutorialTouch.counttutorial].SetActive (true);
      }

    }
    /// <summary>
    /// Invoke finds the private waitSkip6 by name, so renaming it breaks the call without a compile
    /// error.
    /// </summary>
    public void Onskip6()
    {
        IsmoushDown=true;
        Invoke("waitSkip6",5f);
        
    }
     /// <summary>
     /// Works like Onskip6, but for step 7.
     /// </summary>
     public void Onskip8()
    {
        IsmoushDown=true;
        Invoke("waitSkip8",5f);
        
    }
    private void waitSkip6()
    {
         AllSkipScreen[5].SetActive(false);
    }
     private void waitSkip8()
    {
         AllSkipScreen[7].SetActive(false);
    }
}
