/*
 * Fills a restart-hint panel from two localized example words each time it is enabled. Both words
 * go, uppercased, into the EXAMPLE1 and EXAMPLE2 parameters of a localized text. Their first four
 * letters go one per slot into a left and a right row of letters.
 */
using System;
using TMPro;
using UnityEngine;

public class BlackRestartPanelController : MonoBehaviour
{
    [SerializeField]
    private I2.Loc.LocalizationParamsManager _text2LocalizationParamsManager;

    [SerializeField]
    private TextMeshProUGUI[] _charsLeftWord1;
    [SerializeField]
    private TextMeshProUGUI[] _charsLeftWord2;

    [SerializeField]
    private TextMeshProUGUI[] _charsRightWord1;
    [SerializeField]
    private TextMeshProUGUI[] _charsRightWord2;


    void OnEnable()
    {
        UpdateTexts();
    }

    void UpdateTexts()
    {
        _text2LocalizationParamsManager.SetParameterValue("EXAMPLE2", I2.Loc.ScriptLocalization.Missions.RestartExW2.ToUpper());
        _text2LocalizationParamsManager.SetParameterValue("EXAMPLE1", I2.Loc.ScriptLocalization.Missions.RestartExW1.ToUpper());

        var example1 = I2.Loc.ScriptLocalization.Missions.RestartExW1;
        var example2 = I2.Loc.ScriptLocalization.Missions.RestartExW2;

        // Reads four characters, so each example word needs at least four characters and each of
        // the four arrays needs four entries, otherwise Substring or the array index throws.
        for (int i = 0; i < 4; i++)
        {
            _charsLeftWord1[i].text = example1.Substring(i, 1).ToUpper();
            _charsRightWord1[i].text = example1.Substring(i, 1).ToUpper();

            _charsLeftWord2[i].text = example2.Substring(i, 1).ToUpper();
            _charsRightWord2[i].text = example2.Substring(i, 1).ToUpper();

        }
    }
}
