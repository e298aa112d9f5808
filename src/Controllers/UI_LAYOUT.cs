namespace EVVOTIA.Controllers
{
    /// <summary>
    /// Screens of the mouse functions panel; every layout but LED and DPI uses the motion buttons.
    /// </summary>
    public enum UI_LAYOUT
    {
        BUTTON = 0,
        MOTION = 1,
        LED = 2,
        DPI = 3,
    }
}
