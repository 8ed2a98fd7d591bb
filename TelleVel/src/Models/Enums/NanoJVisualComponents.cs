/*
 * Lists the visual component kinds for program controls.
 */
namespace TelleVel.Models.Enums
{
   
    public enum NanoJVisualComponents
    {
        NG_TextBox,
        NG_CombBox,
        NG_8Din
    }
}
