/*
 * Shows lock state through the widget's alpha: 1 when unlocked, 0.4 when locked.
 */
using UnityEngine;

public class SkillsScreenItem : MonoBehaviour
{
	public int UnlockLvl;
	
	public void SetUnlocked(bool value)
	{
		UIWidget ui = gameObject.GetComponent<UIWidget>();
		ui.alpha = value ? 1.0f : 0.4f;
	}
}
