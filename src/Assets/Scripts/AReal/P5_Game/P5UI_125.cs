using UnityEngine;

// Shows a title (TLE00001...) on the HUD: its word sprite and its back
public class P5UI_125 : MonoBehaviour
{
    public void ChangeTitle(string titleId)
    {
        MjHUD.instance.m_TitleWord.spriteName = titleId;
        MjHUD.instance.m_TitleBack.spriteName = "TLB" + titleId.Substring(3);
    }
}
