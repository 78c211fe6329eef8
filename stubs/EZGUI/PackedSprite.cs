// Stand-in for the EZGUI UI package: a sprite whose animation frames are packed in an atlas.
public class PackedSprite : PackableSprite
{
}
