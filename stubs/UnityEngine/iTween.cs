// Stand-in for the iTween animation plugin: only the loop type the project's moving objects use.
public class iTween
{
    public enum LoopType { none, loop, pingPong }
}
