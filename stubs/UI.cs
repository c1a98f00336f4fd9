// Stand-in for the Unity engine's UI Text: a plain holder of what it shows.
namespace UnityEngine.UI;

public class Text : Component
{
	public string text;
}
