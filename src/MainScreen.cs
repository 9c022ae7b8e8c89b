/*
 * Main menu that continues a saved game, starts a new one or quits, using the shared DialogScreen
 * to confirm. Each time the dialog opens, handlers are added to its events, and each closing
 * handler removes all three possible handlers so that repeated openings never stack them. Escape
 * opens the quit dialog, or cancels it if it is already open.
 */
using UnityEngine;

public class MainScreen : MonoBehaviour
{
    /// <summary>
    /// True from opening the dialog until a cancel or a new-game confirmation closes it. Update
    /// uses it to decide what Escape does.
    /// </summary>
    bool isDialogShown;

    /// <summary>
    /// The dialog cancels itself on Escape too; in the frame it closes, Escape is used up.
    /// </summary>
    int dialogClosedFrame = -1;
        
    public DialogScreen dialogScreen;
        
    public GameObject createCharacterScreen;

    public TweenTransform mainMenuCamera;    
    public Transform mainMenuCameraAnchor1;
    public Transform mainMenuCameraAnchor2;

    public GameObject menuWolf;
    public GameObject hudScreen;
    public GameObject gameWolf;

    public UIButtonColor buttonContinue;

    void Start()
    {
        // With no saved game, Continue is shown disabled and its collider is off so it cannot be
        // pressed.
        buttonContinue.state = Account.IsNewGame ? UIButtonColor.State.Disabled : UIButtonColor.State.Normal;
        buttonContinue.gameObject.GetComponent<BoxCollider>().enabled = !Account.IsNewGame;
    }

    void ButtonContinue()
    {
        menuWolf.SetActive(false);        
                
        mainMenuCamera.gameObject.SetActive(false);

        hudScreen.SetActive(true);
        gameWolf.SetActive(true);

        gameObject.SetActive(false);
    }

    void ButtonNewGame()
    {
        // Without existing progress there is nothing to overwrite, so the new game starts without
        // asking.
        if (Account.IsNewGame)
        {
            OnConfirmedNewGame();
        }
        else
        {
            dialogScreen.gameObject.SetActive(true);
            dialogScreen.SetText(I18n.GetString("ui.confirm_new_game"));

            isDialogShown = true;

            dialogScreen.OnCanceled += OnCanceled;
            dialogScreen.OnConfirmed += OnConfirmedNewGame;
        }
    }
   
    void OnConfirmedNewGame()
    {
        // Removing a handler that was never added does nothing for C# events, so all three are
        // removed whichever button opened the dialog.
        dialogScreen.OnCanceled -= OnCanceled;
        dialogScreen.OnConfirmed -= OnConfirmed;
        dialogScreen.OnConfirmed -= OnConfirmedNewGame;

        dialogScreen.gameObject.SetActive(false);
        isDialogShown = false;

        Account.CreateNew();

        // A new game started from this screen always saves the black color.
        Account.CharColorData = Account.CharColor.Black;
        Account.Save();

        menuWolf.SetActive(false);

        mainMenuCamera.gameObject.SetActive(false);

        hudScreen.SetActive(true);
        gameWolf.SetActive(true);

        gameObject.SetActive(false);
                
        CaveWithPuppies.UpdateCave();

        FlurryController.Instance().LogCreateChar();
    }

    void ButtonWatchAds()
    {
        AdsController.ShowAds(true);
        FlurryController.Instance().LogMenuWatchAds();
    }

    void ButtonQuit()
    {
        dialogScreen.gameObject.SetActive(true);
        dialogScreen.SetText(I18n.GetString("ui.confirm_exit"));

        isDialogShown = true;

        dialogScreen.OnCanceled += OnCanceled;
        dialogScreen.OnConfirmed += OnConfirmed;
    }

    void OnConfirmed()
    {
        dialogScreen.OnCanceled -= OnCanceled;
        dialogScreen.OnConfirmed -= OnConfirmed;
        dialogScreen.OnConfirmed -= OnConfirmedNewGame;

        Application.Quit();
    }

    void OnCanceled()
    {
        dialogScreen.gameObject.SetActive(false);
        isDialogShown = false;
        // Recorded so that Update does not reopen the quit dialog on the same Escape press that
        // just closed it.
        dialogClosedFrame = Time.frameCount;

        dialogScreen.OnCanceled -= OnCanceled;
        dialogScreen.OnConfirmed -= OnConfirmed;
        dialogScreen.OnConfirmed -= OnConfirmedNewGame;
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!isDialogShown)
            {
                if (dialogClosedFrame != Time.frameCount)
                {
                    ButtonQuit();
                }
            }
            else
            {
                OnCanceled();
            }
        }
    }

    void ButtonFB()
    {
        Application.OpenURL("https://www.facebook.com/Example.Studio.Page");
    }

    void ButtonVK()
    {
        Application.OpenURL("https://vk.com/example_studio_page");
    }
}
