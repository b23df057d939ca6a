/*
 * Keeps the object turned to the rotation sent by the main character's IsRotate event, and snaps
 * to the current IconFace whenever it is enabled.
 */
using UnityEngine;
public class FaceMe : MonoBehaviour
{
    void Start()
    {
        // 把名稱後加上+object是讚上一個Function。
        GameManager.GM.MainCharScp.IsRotate += ObjFace;
    }

    void OnDestroy()
    {
        // 把名稱後加上-object是去掉上一個Function。
        GameManager.GM.MainCharScp.IsRotate -= ObjFace;
    }

    void OnEnable()
    {
        if (GameManager.GM == null)
        {
            return;
        }
        ObjFace(GameManager.GM.MainCharScp.IconFace);
    }
    void ObjFace(Quaternion Face)
    {
        // Inactive objects ignore these updates and catch up in OnEnable.
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }
        transform.rotation = Face;
    }
}
