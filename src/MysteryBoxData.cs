using TabTale;

/// <summary>
/// The mystery box to open, made for the box that OpenMysteryBoxSignal names.
/// </summary>
public class MysteryBoxData
{
    public ItemConfigData box;

    public MysteryBoxData(ItemConfigData box)
    {
        this.box = box;
    }
}
