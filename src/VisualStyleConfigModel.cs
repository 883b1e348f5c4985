using TabTale;

/// <summary>
/// The classrooms' looks.
/// </summary>
public class VisualStyleConfigModel : ConfigModel<VisualStyleConfigData>
{
}
