/*
 * At start, replaces each occurrence of the configured placeholder in the label with
 * Application.version.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionChanger : MonoBehaviour
{
	[SerializeField] private Text _textToModify;
	[SerializeField] private string _strToSearchAndReplace;

	private void Start ()
	{
		_textToModify.text = _textToModify.text.Replace (_strToSearchAndReplace, Application.version);
	}
}
