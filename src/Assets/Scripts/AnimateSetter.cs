/*
 * Shows an object and plays its open clip, or plays its close clip and passes the object, false
 * and Time to GameManager.GM.Set_Act.
 */
using UnityEngine;

public class AnimateSetter
{
	public static void OpenPlay(Animation Ani, string Clip, float Time)
	{
		Ani.gameObject.SetActive(true);
		Ani.Play(Clip);
	}

	public static void ClosePlay(Animation Ani, string Clip, float Time)
	{
		Ani.Play(Clip);
		GameManager.GM.Set_Act(Ani.gameObject, false, Time);
	}
}
