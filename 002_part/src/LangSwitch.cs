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
		bool flag = false;
		string languageCode = TextManager.GetLanguageCode();
		// Stays null when nothing matches and no default is set.
		ChosenObject = null;
		LangOption[] variants = Variants;
		foreach (LangOption langOption in variants)
		{
			if ((bool)langOption.Variant)
			{
				bool flag2 = langOption.LanguageCode == languageCode;
				langOption.Variant.SetActive(flag2);
				if (flag2)
				{
					// If several options share the code, all are shown and the last one becomes
					// ChosenObject.
					ChosenObject = langOption.Variant;
					flag = true;
				}
			}
		}
		if ((bool)DefaultObject)
		{
			DefaultObject.SetActive(!flag);
			if (!flag)
			{
				ChosenObject = DefaultObject;
			}
		}
	}
}
