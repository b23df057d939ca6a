/*
 * On start, reparents this object under the serialized target at the given sibling index, then
 * removes this component.
 */
using UnityEngine;

public class SetParent : MonoBehaviour
{
    [SerializeField,Header("母物件")]
    private Transform TargetGameObject;
    [SerializeField,Header("排序")]
    private int index;

    private void Start()
    {
        transform.SetParent(TargetGameObject);
        transform.SetSiblingIndex(index);
        Destroy(this);
    }
}
