/*
 * Shows the variant object whose language code matches the current text language, hides the
 * others, and falls back to a default object.
 */
using UnityEngine;

public class LangSwitch : MonoBehaviour
{
	[System.Serializable]
	public class LangOption
	{
		public string LanguageCode;

		public GameObject Variant;
	}

	public LangOption[] Variants;

	public GameObject DefaultObject;

	public GameObject ChosenObject;

	private void Start()
	{
		Localise();
	}

	public void Localise()
	{
		bool matched = false;
		string languageCode = TextManager.GetLanguageCode();
		ChosenObject = null;
		// If several entries match, all stay active and ChosenObject ends as the last one.
		foreach (LangOption langOption in Variants)
		{
			if (langOption.Variant)
			{
				bool isMatch = langOption.LanguageCode == languageCode;
				langOption.Variant.SetActive(isMatch);
				if (isMatch)
				{
					ChosenObject = langOption.Variant;
					matched = true;
				}
			}
		}
		// Without a default and with no match, ChosenObject stays null.
		if (DefaultObject)
		{
			DefaultObject.SetActive(!matched);
			if (!matched)
			{
				ChosenObject = DefaultObject;
			}
		}
	}
}
