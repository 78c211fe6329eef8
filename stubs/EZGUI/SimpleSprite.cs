// Stand-in for the EZGUI UI package: a sprite showing one rectangle of its texture.
public class SimpleSprite : SpriteRoot
{
}
