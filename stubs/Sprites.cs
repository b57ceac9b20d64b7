// Stand-ins for the sprite packages (PackedSprite, SpriteManager): nothing is drawn; a PackedSprite
// keeps the animation it plays, by index or by name, and a SpriteManager is switched by its renderer.
using UnityEngine;

public class PackedSprite : MonoBehaviour
{
	public float height;
	public string animationPlaying;

	public void PlayAnim(int index) { animationPlaying = index.ToString(); }
	public void PlayAnim(string name) { animationPlaying = name; }
}

public class SpriteManager : MonoBehaviour
{
}
