/// <summary>
/// Holds a fixed number from its level template and has an empty Begin, so it never becomes active.
/// Its idle clip name embeds the number, e.g. 3 plays "Blocker3Idle", and a positive number adds
/// "number_" to its effect name.
/// </summary>
public class BlockerEffect : Effect
{
    private const string ANIM_BLOCKER = "Blocker{0}Idle";
    private int m_value;

    public BlockerEffect(TensServerObjects.LevelBlockTemplate template)
    {
        m_value = template.value;
    }

    public override void Initialize(GridPiece gridPiece, TensServerObjects.LevelBlockTemplate blockTemplate)
    {
        base.Initialize(gridPiece, blockTemplate);
        m_animator.PlayAnimation(string.Format(ANIM_BLOCKER, m_value));
    }

    public override int GetValue()
    {
        return m_value;
    }

    protected override void Begin()
    {
    }

    public override string GetEffectName()
    {
        if (m_value > 0)
        {
            return "number_" + base.GetEffectName();
        }

        return base.GetEffectName();
    }
}
