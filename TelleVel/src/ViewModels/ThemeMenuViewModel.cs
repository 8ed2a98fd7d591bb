/*
 * Holds a theme menu entry's display name and whether it is current.
 */
namespace TelleVel.ViewModels;

public class ThemeMenuViewModel
{

    public string DisplayName { get; set; }
    public bool IsCurrent { get; set; }
}
