namespace EVVOTIA.Controllers
{
    /// <summary>
    /// Screens of the mouse functions panel; BUTTON uses the active highlight's buttons, MOTION the
    /// motion buttons, and LED and DPI no buttons.
    /// </summary>
    public enum UI_LAYOUT
    {
        BUTTON = 0,
        MOTION = 1,
        LED = 2,
        DPI = 3,
    }
}
