/*
 * Installs a software-drawn cursor with its hotspot at the top left and confines it unless
 * GM.freeCursor is set.
 */
using UnityEngine;

public class CursorControler : MonoBehaviour
{
    public Texture2D cursor;

    void Start()
    {
        Cursor.SetCursor(cursor, Vector2.zero, CursorMode.ForceSoftware);

        if(!GM.freeCursor)
        {
            Cursor.lockState = CursorLockMode.Confined;
        }
    }
}
