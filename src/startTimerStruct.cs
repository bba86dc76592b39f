/// <summary>
/// The count-down a quiz timer carries: seconds left and the timer itself.
/// </summary>
public class startTimerStruct {
	public int TimeLeft;
	public SMTimer Timer;
}
