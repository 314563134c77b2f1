/*
 * Shows progress toward turning collected leaves into a hint and lets the player convert, close or
 * switch to the inbox. Start fills the counter and button state from the state persister, opens
 * page 1, and shows the disk marker only on the first opening ever. Each button records a Result
 * and starts the disappear animation. DisappearAnimationComplete then informs the popup manager;
 * for a swap it closes this popup first and then asks btnManager to show the inbox screen.
 */
using HM;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PotPopupController : MonoBehaviour
{
    public PopupManager.PopupType popupType;
    public event System.Action onAppear;
    /// <summary>
    /// Assigned from code, not the Inspector. YesPressed calls it directly, so it must be set
    /// before the yes button can be used.
    /// </summary>
    [HideInInspector]
    public PotButtonController potBtnCtrl;

    [SerializeField]
    private Button _yesButton;
    [SerializeField]
    private Text _yesButtonText;
    [SerializeField]
    private ButtonObjectsMover _yesButtonTextMover;
    [SerializeField]
    private TextMeshProUGUI _numberText;
    [SerializeField]
    private GameObject _bonusReadyText;
    [SerializeField]
    private GameObject _bonusFilledText;

    [Space]
    [SerializeField]
    private LeftRightButtonUIController _leftButtonController;
    [SerializeField]
    private LeftRightButtonUIController _rightButtonController;
    [SerializeField]
    private GameObject _disk;

    [Space]
    [SerializeField]
    private GameObject _page1;
    [SerializeField]
    private GameObject _page2;

    /// <summary>
    /// Assigned from code and used only on the swap path, after the popup manager has closed this
    /// popup.
    /// </summary>
    [HideInInspector]
    public MainSceneButtonsManager btnManager;

    private Result _result;

    private void Start()
    {
        UpdateState();

        //enable default page
        SwitchToPage1();

        // The persisted flag is written at once, so the disk appears on the first opening only,
        // even if the page is never turned.
        if (!Toolbox.Instance.statePersister.PotPopupKlichnikShowd)
        {
            _disk.SetActive(true);
            Toolbox.Instance.statePersister.PotPopupKlichnikShowd = true;
        }
        else
        {
            _disk.SetActive(false);
        }
        
    }

    public void JustAppeared()
    {
        if (onAppear != null)
            onAppear();
    }

    public void ClosePressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        _result = Result.ClosePressed;
        ShowDisappearAnimation();
    }

    /// <summary>
    /// The leaves are converted at the press, before the animation ends. The popup manager hears of
    /// it only in DisappearAnimationComplete.
    /// </summary>
    public void YesPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        _result = Result.OkPressed;
        ShowDisappearAnimation();

        //convert collected leaves to hints
        potBtnCtrl.ConvertHints();
    }

    public void SwapButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();

        HMSingleton<Toolbox>.Instance.statePersister.gameState = WWConstants.GameState.SettingsScreen;

        _result = Result.SwapPressed;
        ShowDisappearAnimation();
    }

    public void LeftButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        SwitchToPage1();
    }

    public void RightButtonPressed()
    {
        // Leaving page 1 hides the disk for the rest of this opening.
        _disk.SetActive(false);
        Toolbox.Instance.soundManager.PlayButtonSound();
        SwitchToPage2();
    }

    public void DisappearAnimationComplete()
    {
        if (_result == Result.ClosePressed)
            Toolbox.Instance.popupManager.PopupClosePressed();
        else if (_result == Result.OkPressed)
            Toolbox.Instance.popupManager.PopupYesPressed(popupType);
        else if (_result == Result.SwapPressed)
        {
            //Close pot popup first, then show next
            Toolbox.Instance.popupManager.PopupClosePressed();
            btnManager.ShowInboxCanvasScreen();
        }
    }

    #region Private

    private enum Result
    {
        OkPressed,
        ClosePressed,
        SwapPressed
    }

    /// <summary>
    /// Each page disables the arrow that leads to itself, so only the arrow toward the other page
    /// is active.
    /// </summary>
    private void SwitchToPage1()
    {
        _leftButtonController.Enabled = false;
        _rightButtonController.Enabled = true;

        _page2.SetActive(false);
        _page1.SetActive(true);
    }

    private void SwitchToPage2()
    {
        _leftButtonController.Enabled = true;
        _rightButtonController.Enabled = false;

        _page2.SetActive(true);
        _page1.SetActive(false);
    }

    private void UpdateState()
    {
        var state = Toolbox.Instance.statePersister;

        string currentNumber;
        // Below the threshold the yes button is locked: its label is moved to the pressed
        // position, frozen and given a fixed colour. The count is coloured with a TextMeshPro tag,
        // so 7 of 10 shows "<#FFFEC0>7</color>/10". At or above it, 12 of 10 shows a plain "12/10"
        // and the button works.
        if (state.AllLeaves < state.LeavesToHint)
        {
            //dont show bonus is ready, show fillme, make disabled
            _yesButton.interactable = false;

            _bonusFilledText.SetActive(true);
            _bonusReadyText.SetActive(false);

            _yesButtonTextMover.OnPointerDown(); //set desired location
            _yesButtonTextMover.interactible = false; //set lock

            _yesButtonText.color = new Color(94/255.0f, 198/255.0f, 36 / 255.0f); //#5EC624

            currentNumber = "<#FFFEC0>" + state.AllLeaves + "</color>";
        }
        else
        {
            _yesButton.interactable = true;

            _bonusFilledText.SetActive(false);
            _bonusReadyText.SetActive(true);

            currentNumber = (state.AllLeaves).ToString();
        }


        _numberText.text = currentNumber + "/" + state.LeavesToHint;
    }

    private void ShowDisappearAnimation()
    {
        var anim = GetComponent<Animator>();
        if (anim != null)
            anim.SetTrigger("Disappear");
    }

    #endregion
}
