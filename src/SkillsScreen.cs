/*
 * Dims or restores each item against the account level, both at start and on every level change,
 * and unsubscribes when destroyed.
 */
using UnityEngine;

public class SkillsScreen : MonoBehaviour
{
	public SkillsScreenItem[] items;
	
	void Start()
	{
		Account.OnLevelChanged += OnLevelChanged;
		
		OnLevelChanged(Account.Level);
	}
	
	void OnDestroy()
	{
		Account.OnLevelChanged -= OnLevelChanged;
	}
	
	void OnLevelChanged(int value)
	{
		foreach(SkillsScreenItem it in items)
		{
			it.SetUnlocked(it.UnlockLvl <= value);
		}
	}
	
	void CloseButton()
	{
		gameObject.SetActive(false);
	}
}
