/// <summary>
/// Destroys the dice that lands on its piece. Begin marks the effect active and plays the burn
/// clip, whose callback EndEffect plays the entry clip and then lets the base tell the piece the
/// effect ended. Apply destroys the dice, and Initialize shows the idle clip once the base has set
/// the animator.
/// </summary>
public class BurnEffect : Effect
{
    private const string ANIM_BURNIDLE = "BurnIdle";
    private const string ANIM_BURNEFFECT = "BurnEffect";
    private const string ANIM_BURNENTRY = "BurnEntry";

    protected override void Begin()
    {
        base.Begin();
        m_animator.PlayAnimation(ANIM_BURNEFFECT, EndEffect);
    }

    public override void Apply()
    {
        m_gridPiece.DestroyDice();
    }

    protected override void EndEffect()
    {
        m_animator.PlayAnimation(ANIM_BURNENTRY);
        base.EndEffect();
    }

    public override void PlayEntryAnimation(System.Action callback = null)
    {
        m_animator.PlayAnimation(ANIM_BURNENTRY, callback);
    }

    public override void Initialize(GridPiece gridPiece, TensServerObjects.LevelBlockTemplate blockTemplate)
    {
        base.Initialize(gridPiece, blockTemplate);
        m_animator.PlayAnimation(ANIM_BURNIDLE);
    }
}
