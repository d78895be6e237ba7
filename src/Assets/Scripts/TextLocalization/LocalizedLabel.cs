using UnityEngine;

namespace TextLocalization
{
	// A label showing the string of a key
	public class LocalizedLabel : MonoBehaviour
	{
		public string key;

		public void changeText(string newKey)
		{
			key = newKey;
			GetComponent<UILabel>().text = Language.text(key);
		}
	}
}
