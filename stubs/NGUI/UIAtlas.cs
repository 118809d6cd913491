// Stand-in for NGUI's UIAtlas: the sprite sheet a UISprite takes its sprites from; the game only looks atlases up by name.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
