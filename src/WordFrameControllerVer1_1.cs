/*
 * Declares a single public method, UpdateLayoutSize, whose body is empty.
 */
using UnityEngine;

public class WordFrameControllerVer1_1 : MonoBehaviour
{
	public void UpdateLayoutSize()
	{
	}
}
