using System;
using UnityEngine;

/// <summary>
/// The in-game HUD: its buttons raise the events the player listens to, and its labels and buttons
/// show the player's stealth, HP, attack and eat or drink state.
/// </summary>
public class HudScreen : MonoBehaviour
{
    static HudScreen instance;

    public UILabel stealthLabel;
    public UILabel hpLabel;
    public UIButtonColor attackButton;
    public GameObject eatButton;
    public UILabel eatLabel;

    PlayerController player;

    public event Action OnActionButtonPressed;
    public event Action OnAttackButtonPressed;
    public event Action OnJumpButtonPressed;
    public event Action OnEatButtonPressed;

    public static HudScreen Instance()
    {
        if (instance == null)
            instance = GameObject.Find("HudScreen").GetComponent<HudScreen>();
        return instance;
    }

    /// <summary>
    /// Runs in the same frame as the player's Start, well before its first water check raises
    /// OnEatDrinkStateChanged.
    /// </summary>
    void Start()
    {
        player = GameObject.FindWithTag(Tags.Player).GetComponent<PlayerController>();
        player.OnEatDrinkStateChanged += OnEatDrinkStateChanged;
        player.OnStealthChanged += OnStealthChanged;
        player.OnHpChanged += OnHpChanged;
        player.OnCanAttack += OnCanAttack;

        OnHpChanged(player.HpCurrent);
    }

    void OnEatDrinkStateChanged(PlayerController.EatDrinkState state)
    {
        eatButton.SetActive(state != PlayerController.EatDrinkState.None);
        if (state != PlayerController.EatDrinkState.None)
            eatLabel.text = I18n.GetString("ui." + state.ToString().ToLower());
    }

    void OnStealthChanged(PlayerController.StealthState state)
    {
        stealthLabel.text = I18n.GetString("ui." + state.ToString().ToLower());
    }

    void OnHpChanged(float hp)
    {
        hpLabel.text = string.Format(I18n.GetString("ui.hp"), (int)hp, (int)player.HpMax);
    }

    void OnCanAttack(bool canAttack)
    {
        attackButton.state = canAttack ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
    }

    void ButtonAction()
    {
        if (OnActionButtonPressed != null)
            OnActionButtonPressed();
    }

    void ButtonAttack()
    {
        if (OnAttackButtonPressed != null)
            OnAttackButtonPressed();
    }

    void ButtonJump()
    {
        if (OnJumpButtonPressed != null)
            OnJumpButtonPressed();
    }

    void ButtonEat()
    {
        if (OnEatButtonPressed != null)
            OnEatButtonPressed();
    }
}
