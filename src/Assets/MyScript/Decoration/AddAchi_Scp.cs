/*
 * On entry, runs the base flattening, then reports AchiKey to GM.AchiAddOnce.
 */
using UnityEngine;
public class AddAchi_Scp : DecorationBehaviour
{
    [SerializeField]
    string AchiKey;
    public override void Enter()
    {
        base.Enter();
        AddAchi();
    }
    void AddAchi()
    {
        GM.AchiAddOnce(AchiKey);
    }
}
