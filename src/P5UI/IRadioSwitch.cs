// A panel switched by a row of tabs
public interface IRadioSwitch
{
	void SetPanel(int idx);
}
