// Stand-in for the Amplify Color effect (AmplifyColorEffect): a plain replacement so the game's scripts run outside the engine. The colour grading is not drawn; the textures and blend the game sets are kept.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    public Texture LutTexture;
    public Texture LutBlendTexture;
    public float BlendAmount;
}
