// Stand-in for the EZGUI UI package: a nine-sliced sprite that stretches to any size (kept, not drawn).
public class SlicedSprite : PackableSprite
{
}
