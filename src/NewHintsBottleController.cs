/*
 * Shows a hint count as a bottle fill level by choosing one sprite from a list.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewHintsBottleController : MonoBehaviour
{
	[SerializeField]
	private Sprite[] fluidImagesArray;

	[SerializeField]
	private Image fluidImage;

	public void SetHintsNumber(int hints)
	{
		// Zero hides the fill. A count above the sprite count clamps to the last sprite. Otherwise
		// count N uses sprite N-1: with 5 sprites, 3 hints uses index 2 and 8 hints uses index 4.
		if (hints == 0)
		{
			fluidImage.enabled = false;
		}
		else if (hints > fluidImagesArray.Length && fluidImagesArray.Length > 0)
		{
			fluidImage.enabled = true;
			fluidImage.overrideSprite = fluidImagesArray[fluidImagesArray.Length - 1];
		}
		else
		{
			fluidImage.enabled = true;
			fluidImage.overrideSprite = fluidImagesArray[hints - 1];
		}
	}
}
