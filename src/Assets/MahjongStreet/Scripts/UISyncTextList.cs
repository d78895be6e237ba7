// A text list whose scrolling also scrolls a partner list (the scores beside the pattern names)
public class UISyncTextList : UITextList
{
	public UITextList syncList;

	public new float scrollValue
	{
		get { return base.scrollValue; }
		set
		{
			base.scrollValue = value;
			if (syncList != null)
				syncList.scrollValue = value;
		}
	}
}
