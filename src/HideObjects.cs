/*
 * Deactivates configured GameObjects once at Start according to three GM flags. developerVersion
 * acts only when false, while prologue and demo each pick exactly one of their two lists, so every
 * run hides one prologue-related list and one demo-related list. Nothing is ever reactivated, and
 * flags changed after Start have no effect here.
 */
using UnityEngine;

public class HideObjects : MonoBehaviour
{
    public GameObject[] hideIfNotDeveloping;
    public GameObject[] hideIfPrologue;
    public GameObject[] hideIfNotPrologue;
    public GameObject[] hideIfDemo;
    public GameObject[] hideIfNotDemo;

    private void Start()
    {
        if(!GM.developerVersion)
        {
            // An unassigned array is skipped, but a null entry inside an assigned array is not.
            if (hideIfNotDeveloping != null)
            {
                foreach (GameObject g in hideIfNotDeveloping)
                {
                    g.SetActive(false);
                }
            }
        }

        if(GM.prologue)
        {
            if (hideIfPrologue != null)
            {
                foreach (GameObject g in hideIfPrologue)
                {
                    g.SetActive(false);
                }
            }
        }
        else
        {
            if (hideIfNotPrologue != null)
            {
                foreach (GameObject g in hideIfNotPrologue)
                {
                    g.SetActive(false);
                }
            }
        }

        if (GM.demo)
        {
            if (hideIfDemo != null)
            {
                foreach (GameObject g in hideIfDemo)
                {
                    g.SetActive(false);
                }
            }
        }
        else
        {
            if (hideIfNotDemo != null)
            {
                foreach (GameObject g in hideIfNotDemo)
                {
                    g.SetActive(false);
                }
            }
        }
    }
}
