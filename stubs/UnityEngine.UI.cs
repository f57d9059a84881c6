// Stand-in for Unity's UI (UnityEngine.UI): the label text and the button's interactable flag.
namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text="";
	}

	public class Button : Component
	{
		public bool interactable=true;
	}
}
