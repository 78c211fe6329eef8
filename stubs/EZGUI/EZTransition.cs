// Stand-in for the EZGUI UI package: a transition between control or panel states (the game only names the type).
public class EZTransition
{
}
