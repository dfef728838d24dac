/// <summary>
/// Pairs a bool query, updated, with an updateValue action; no call order is declared.
/// </summary>
public interface UpdaterControl
{
    bool updated();
    void updateValue();
}
