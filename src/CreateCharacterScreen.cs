/*
 * Character-creation menu where the player picks one of three wolf colors, which retextures the
 * menu wolf at once. From there the player either starts a new game with that color saved or goes
 * back to the main screen with a camera tween. The chosen color stays in wolfsColor until
 * ButtonStart writes it to Account.
 */
using UnityEngine;

public class CreateCharacterScreen : MonoBehaviour
{
    /// <summary>
    /// Chosen color, seeded from the saved color in Start so that starting without picking keeps
    /// it.
    /// </summary>
    Account.CharColor wolfsColor;

    public GameObject menuWolf;
    public GameObject gameWolf;
    public GameObject hudScreen;

    public GameObject mainScreen;

    public Texture[] skinTextures;

    public TweenTransform mainMenuCamera;
    public Transform mainMenuCameraAnchor1;
    public Transform mainMenuCameraAnchor2;

	void Start()
	{
        wolfsColor = Account.CharColorData;
	}

    /// <summary>
    /// The pressed object's name picks the color, and any other name leaves it unchanged.
    /// </summary>
    void ButtonColor(GameObject sender)
    {
        switch (sender.name)
        {
            case "Button1":
                wolfsColor = Account.CharColor.Red;
                SetWolfsColor(menuWolf, Account.CharColor.Red);
                break;
            case "Button2":
                wolfsColor = Account.CharColor.White;
                SetWolfsColor(menuWolf, Account.CharColor.White);
                break;
            case "Button3":
                wolfsColor = Account.CharColor.Black;
                SetWolfsColor(menuWolf, Account.CharColor.Black);
                break;
        }
    }

    /// <summary>
    /// Red, White and Black map to skinTextures 0, 1 and 2, so the array needs at least three
    /// entries. Writing sharedMaterial changes the material for every renderer that shares it.
    /// </summary>
    public void SetWolfsColor(GameObject wolf, Account.CharColor color)
    {
        switch (color)
        {
            case Account.CharColor.Red:
                wolf.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial.mainTexture = skinTextures[0];                
                break;
            case Account.CharColor.Black:
                wolf.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial.mainTexture = skinTextures[2];
                break;
            case Account.CharColor.White:
                wolf.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial.mainTexture = skinTextures[1];
                break;
        }
    }

    void ButtonStart()
    {
        Account.CreateNew();
        // Written after CreateNew and before Save so that the stored record holds the chosen
        // color.
        Account.CharColorData = wolfsColor;
        Account.Save();

        menuWolf.SetActive(false);

        mainMenuCamera.gameObject.SetActive(false);

        hudScreen.SetActive(true);
        gameWolf.SetActive(true);

        gameObject.SetActive(false);
                
        CaveWithPuppies.UpdateCave();

        FlurryController.Instance().LogCreateChar();
    }

    void ButtonBack()
    {
        gameObject.SetActive(false);

        // Restarts the camera tween from the camera's current pose toward the first anchor over
        // three seconds.
        mainMenuCamera.from = mainMenuCamera.transform;
        mainMenuCamera.to = mainMenuCameraAnchor1;
        mainMenuCamera.duration = 3.0f;
        mainMenuCamera.ResetToBeginning();
        mainMenuCamera.PlayForward();

        mainScreen.SetActive(true);        
    }

    void Update()
    {
        // Escape acts as Back only while this screen is active, since Unity does not call Update
        // on inactive objects.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            ButtonBack();
        }
    }
}
