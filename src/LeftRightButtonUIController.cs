/*
 * Exposes one Enabled flag that shows or hides the button's mark and makes the button clickable or
 * not, both together.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeftRightButtonUIController : MonoBehaviour
{
	[SerializeField]
	private Button _button;

	[SerializeField]
	private GameObject _buttonMark;

    private bool _enabled = false;

	public bool Enabled
	{
		set
		{
			_enabled = value;
			_buttonMark.SetActive(_enabled);
			_button.interactable = _enabled;
		}

		get
		{
			return _enabled;
		}
	}
}
