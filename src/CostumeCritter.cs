/*
 * Shows a critter model wearing the player's current costume, with simple reactions to input.
 * Start applies Player.ActiveCostume, plays one of three random score animations, then crossfades
 * into an idle and sets IsReady. IsReady works as a lock. The spin methods take it, and
 * PlayAnnoyedIdle gives it back after one second by returning to the stored idle.
 */
using UnityEngine;
using System.Collections;

public class CostumeCritter : MonoBehaviour {

    public GameObject Critter;
    public GameObject Helmet;
    public Renderer CritterRenderer;
    public Transform ModelContainer;

    public bool IsReady;

    string CurrentIdle;
    Material originalMat;

    void Awake()
    {
        // Loaded in Awake so the default material is ready before Start calls SetCostume.
        originalMat = Resources.Load<Material>("Costumes/Materials/tally_0_critter");
    }

    IEnumerator Start ()
    {
        SetCostume(Player.ActiveCostume);

        // Random.Range with int bounds excludes the maximum, so num is 1, 2 or 3. Animation 2 gets
        // 3s before the idle, the others 2s.
        int num = Random.Range(1, 4);
        Critter.GetComponent<Animation>().Play(string.Format("Score_Good_{0}", num));
        yield return new WaitForSeconds(num == 2 ? 3f : 2f);
        CurrentIdle = "idle_good_1";
        Critter.GetComponent<Animation>().CrossFade(CurrentIdle, 0.2f);
        IsReady = true;

    }

    /// <summary>
    /// The wave never clears its lock, so after it the spins and further waves
    /// are ignored.
    /// </summary>
    public void PlayMain()
    {
        if (!IsReady)
            return;
        IsReady = false;
        Critter.GetComponent<Animation>().CrossFade("wave", 0.5f);
    }

    public void SpinRight()
    {
        if (!IsReady)
            return;
        IsReady = false;
        Critter.GetComponent<Animation>().CrossFade("spin_right", 0.1f);
        StartCoroutine(PlayAnnoyedIdle());
    }
    public void SpinLeft()
    {
        if (!IsReady)
            return;
        IsReady = false;
        Critter.GetComponent<Animation>().CrossFade("spin_left", 0.1f);
        StartCoroutine(PlayAnnoyedIdle());
    }

    /// <summary>
    /// The 1s wait covers the 0.1s crossfade into the spin before returning to CurrentIdle.
    /// </summary>
    IEnumerator PlayAnnoyedIdle ()
    {
        yield return new WaitForSeconds(1f);
        Critter.GetComponent<Animation>().CrossFade(CurrentIdle, 0.3f);
        IsReady = true;
    }

    /// <summary>
    /// Ids 5 and 9 have their own materials. Every other id uses the default. The helmet is
    /// replaced for every id, loading "Costumes/Prefabs/tally_{id}", for example tally_5.
    /// </summary>
    public void SetCostume (int id)
    {
        switch (id)
        {
            case 5:
                CritterRenderer.material = Resources.Load<Material>("Costumes/Materials/tally_5_critter");//resources
                break;
            case 9:
                CritterRenderer.material = Resources.Load<Material>("Costumes/Materials/tally_9");//resources
                break;
            default:
                CritterRenderer.material = originalMat;
                break;
        }

        if (Helmet != null)
        {
            var newHelmet = Instantiate(Resources.Load<GameObject>(string.Format("Costumes/Prefabs/tally_{0}", id)));

            if (newHelmet != null)
            {
                // The new helmet copies the old one's position, rotation, parent and name. The old
                // one is then destroyed, and Helmet points to the new object so later calls
                // replace it in turn.
                newHelmet.transform.position = Helmet.transform.position;
                newHelmet.transform.rotation = Helmet.transform.rotation;
                newHelmet.transform.parent = Helmet.transform.parent;
                newHelmet.name = Helmet.name;
                Destroy(Helmet.gameObject);
                Helmet = newHelmet;
            }
            
        }
    }
}
