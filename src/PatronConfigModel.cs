using TabTale;

/// <summary>
/// The students.
/// </summary>
public class PatronConfigModel : ConfigModel<PatronConfigData>
{
}
