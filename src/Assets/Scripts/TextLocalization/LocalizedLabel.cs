using UnityEngine;

namespace TextLocalization
{
	// A label showing the string of a key
	public class LocalizedLabel : MonoBehaviour
	{
		public void changeText(string key)
		{
			GetComponent<UILabel>().text = Language.text(key);
		}
	}
}
