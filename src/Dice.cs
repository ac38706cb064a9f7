/*
 * A single tile on the board: it stores its shape, rotation and number in a State, shows the
 * matching number object, and tints itself from the current dice skin. New numbers are drawn at
 * random, weighted by the level's probabilities after adjustment for lives difficulty and
 * score-based difficulty. When a line completes, the tile plays a row or column animation, or
 * explodes and flies a score object to the score bar, which adds to the score and destroys the
 * tile. The static s_animating counts movement coroutines across all dice. A bomb highlight
 * subscribes to TurnStarted only until the next turn begins.
 */
using Core.Audio;
using Core.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using TensServerObjects;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class Dice : BaseBehaviour {
    [Serializable]
    public class State {
        public int shape;
        public int number = -1;
        public int rotation = -1;

        /// <summary>
        /// Turns the shape into an index for the skin's colour arrays. Single and double use the
        /// shape value, L shapes add the rotation, and the S tile adds rotation plus 1; an S tile
        /// with rotation 1 gives 3 + 1 + 1 = 5. Any other shape gives -1.
        /// </summary>
        public int AsShapeType() {
            switch ( shape ) {
                case (int)DiceGroup.Shape.SINGLE:
                    return shape;
                case (int)DiceGroup.Shape.DOUBLE:
                    return shape;
                case (int)DiceGroup.Shape.L_SHAPE:
                    return shape + rotation;
                case 3:                     // S tile
                    return shape + rotation + 1;
            }

            return -1;
        }
    }

    private const string ANIM_DICEROWCOMPLETED = "DiceRowCompleted";
    private const string ANIM_DICECOLCOMPLETED = "DiceColCompleted";
    private const string ANIM_DICEEXPLODE = "DiceExplode";
    private const string ANIM_DICEDRAG = "DiceDrag";
    private const string ANIM_DICEDROP = "DiceDrop";
    private const string ANIM_DICEHIGHLIGHT = "DiceHighlight";
    private const string ANIM_EMPTY = "Empty";

    [SerializeField]
    private GameObject m_toScoreObject;
    [SerializeField]
    private GameObject[] m_numbers;
    [SerializeField]
    private float m_animationLength;
    [SerializeField]
    private AnimationCurve m_yCurve;
    [SerializeField]
    private AnimationCurve m_xCurve;

    [SerializeField]
    private Image[] m_secondaryImages;

    private UIAnimator m_animator;

    private GridPiece m_gridPiece;

    private static int s_animating;

    private State m_state;

    public static void ResetDiceAnimating() {
        s_animating = 0;
    }

    public static bool IsAnimating() {
        return s_animating != 0;
    }

    protected override void Awake() {
        base.Awake();

        m_animator = GetComponent<UIAnimator>();

        GameplayEvents.ActivateBomb += HandleActivateBomb;
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        GameplayEvents.ActivateBomb -= HandleActivateBomb;
        GameplayEvents.TurnStarted -= HandleTurnStart;
    }

    /// <summary>
    /// Generate a new dice in a random state.
    /// </summary>
    public void GenerateNew( int rotation, int shape, int score, bool forceSpawnNumber = false ) {
        State state = new State();
        state.rotation = rotation;
        state.shape = shape;

        state.number = DecideNumber( score, forceSpawnNumber );

        Generate( state );
    }

    /// <summary>
    /// Generate the dice with the specified <see cref="State"/>.
    /// </summary>
    public void Generate( State state ) {
        // The number is used as an index into m_numbers, so -1 or any value out of range leaves
        // every number object hidden.
        m_state = state;

        // enable the corresponding number object
        for ( int i = 0; i < m_numbers.Length; i++ ) {
            m_numbers[i].SetActive( i == m_state.number );
        }

        // colour the dice by its shape type
        ShopDiceSkin skin = ThemeManager.Instance.GetCurrentDiceSkin();

        Image image = GetComponent<Image>();

        if ( image != null ) {
            image.color = skin.primaryShapeColours[m_state.AsShapeType()];
        }

        // set child effect colours
        for ( int i = 0; i < m_secondaryImages.Length; i++ ) {
            m_secondaryImages[i].color = skin.secondaryShapeColours[m_state.AsShapeType()];
        }
    }

    public State GetState() {
        return m_state;
    }

    /// <summary>
    /// Each activation adds the turn-start handler, which removes itself when it runs. OnDestroy
    /// also removes it, and removing a handler that was never added has no effect.
    /// </summary>
    private void HandleActivateBomb() {
        // only applies when player selects bomb
        GameplayEvents.TurnStarted += HandleTurnStart;

        // highlight the dice
        if ( m_animator != null ) {
            m_animator.PlayAnimation( ANIM_DICEHIGHLIGHT );
        }
    }

    private void HandleTurnStart() {
        GameplayEvents.TurnStarted -= HandleTurnStart;

        // cancel the highlight
        if ( m_animator != null ) {
            m_animator.PlayAnimation( ANIM_EMPTY );
        }
    }

    public int GetNumber() {
        return m_state.number;
    }

    public int DecideNumber( int score, bool excludeZero = false ) { 
        TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        LevelSettings level = LevelManager.Instance.GetCurrentLevel();
        // The probabilities are copied so that the adjustments below do not change the level's own
        // data. Indices 0 and 6 are used, so there must be at least seven entries.
        float[] customProbabiities = new List<float>( level.numberProbabilities ).ToArray();

        // lives system increases / decreases probabilites for zero / six spawn
        if ( gameSettings.livesSettings.enabled && LevelManager.Instance.GetLevelNumber() >= 0 ) {
            // Scales the zero weight by multiplier times difficulty and clamps it at 0. With
            // weight 0.1, multiplier 0.5 and difficulty 2, it becomes 0.1 + 0.1 = 0.2; with
            // difficulty -3, it drops to -0.05 and is clamped to 0.
            customProbabiities[0] += customProbabiities[0] * gameSettings.livesSettings.difficultyMultiplierZero * LivesManager.Instance.GetDifficulty();
            customProbabiities[0] = Mathf.Max( 0.0f, customProbabiities[0] );

            customProbabiities[6] += customProbabiities[6] * gameSettings.livesSettings.difficultyMultiplierSix * LivesManager.Instance.GetDifficulty();
            customProbabiities[6] = Mathf.Max( 0.0f, customProbabiities[6] );
        }

        // dynamic difficulty by scoring
        if ( gameSettings.dynamicDifficulty.enabled && LevelManager.Instance.GetLevelNumber() == -1 ) {
            // Thresholds are scanned in order, and each one the score passes overwrites the one
            // and six weights; the scan stops at the first one not passed. With thresholds 100 and
            // 200 and a score of 150, only the first level applies.
            for ( int i = 0; i < gameSettings.dynamicDifficulty.levels.Length; i++ ) {
                if ( score > gameSettings.dynamicDifficulty.levels[i].scoreThreshold ) {
                    customProbabiities[1] = gameSettings.dynamicDifficulty.levels[i].one;
                    customProbabiities[6] = gameSettings.dynamicDifficulty.levels[i].six;
                }
                else {
                    break;
                }
            }
        }

        float rand = UnityEngine.Random.value;
        float totalWeight = 0.0f;

        // exclude zero if necessary, and find the total weight of the probabilities
        for ( int i = 0; i < level.numberProbabilities.Length; i++ ) {
            if ( excludeZero && i == 0 ) {
                continue;
            }

            totalWeight += customProbabiities[i];
        }

        float weightSoFar = 0.0f;

        // loop through each number and check it the number to spawn has been found
        for ( int i = 0; i < customProbabiities.Length; i++ ) {
            if ( excludeZero && i == 0 ) {
                continue;
            }

            // Cumulative normalised weight. With weights 1, 1 and 2, the boundaries are 0.25, 0.5
            // and 1, so a random value of 0.6 picks 2.
            weightSoFar += customProbabiities[i] / totalWeight;

            if ( rand <= weightSoFar ) {
                return i;
            }
        }

        // Only reached if rounding leaves the last boundary just below the random value; Generate
        // then shows no number.
        return -1;
    }

    public void SetNumber( int number ) {
        m_state.number = number;

        for ( int i = 0; i < m_numbers.Length; i++ ) {
            m_numbers[i].SetActive( number == i );
        }
    }

    public void PlayAnim( GridPiece.Direction direction, bool destroy, Action onFinish ) {
        if ( destroy ) {
            AudioManager.Instance.PlayOneShot( AudioClips.TenMadePhase3_2 );
            m_animator.PlayAnimation( ANIM_DICEEXPLODE, delegate () {
                FireToScoreObject( onFinish );
            } );
        }
        else {
            switch ( direction ) {
                case GridPiece.Direction.LEFT:
                case GridPiece.Direction.RIGHT:
                    m_animator.PlayAnimation( ANIM_DICEROWCOMPLETED, onFinish );
                    break;
                case GridPiece.Direction.UP:
                case GridPiece.Direction.DOWN:
                    m_animator.PlayAnimation( ANIM_DICECOLCOMPLETED, onFinish );
                    break;
            }
        }
    }

    private void FireToScoreObject( Action onFinish ) {
        StartCoroutine( AnimateToScore() );
        // The callback runs as soon as the flight starts, not when it ends; the tile keeps
        // existing until AnimateToScore destroys it.
        onFinish();

        // haptic feedback
        HapticFeedbackManager.MEDIUM_IMPACT_HAPTIC.Trigger();
    }

    private IEnumerator AnimateToScore() {
        float timer = 0.0f;

        Vector3 toPos = ScoreBar.GetPosition();
        Vector3 fromPos = m_toScoreObject.transform.position;

        m_toScoreObject.SetActive( true );

        s_animating++;

        while ( timer < m_animationLength ) {
            // The timer is clamped so the last step uses a delta of exactly 1 and the object lands
            // on the target. A zero length skips the loop and scores at once.
            timer = Mathf.Min( timer + Time.deltaTime, m_animationLength );
            float delta = timer / m_animationLength;

            Vector3 pos = m_toScoreObject.transform.position;
            pos.y = Mathf.Lerp( fromPos.y, toPos.y, m_yCurve.Evaluate( delta ) );

            // The curve offset is added when moving right and subtracted when moving left, so it
            // always bends the path the same way relative to the direction of travel.
            if ( toPos.x > fromPos.x ) {
                pos.x = Mathf.Lerp( fromPos.x, toPos.x, delta ) + m_xCurve.Evaluate( delta );
            }
            else {
                pos.x = Mathf.Lerp( fromPos.x, toPos.x, delta ) - m_xCurve.Evaluate( delta );
            }

            m_toScoreObject.transform.position = pos;

            yield return null;
        }

        GameplayEvents.SendAddToScoreEvent();
        // Unity's Destroy takes effect after the current frame, so the decrement below still runs.
        Die();
        s_animating--;
    }

    public IEnumerator AnimateToLocation( Vector3 target, float speed = 0.5f ) {
        s_animating++;

        // The target is assigned directly, so the loop normally ends after one frame; the counter
        // covers that frame.
        while ( Vector3.Distance( transform.position, target ) > Mathf.Epsilon ) {
            transform.position = target;

            yield return null;
        }

        s_animating--;
    }

    public void Die() {
        Destroy( gameObject );
    }

    public void SetGridPiece( GridPiece piece ) {
        m_gridPiece = piece;
    }

    public void DropIntoGridPiece() {
        // SetGridPiece must have been called first, because m_gridPiece is used without a check.
        m_gridPiece.SetDice( this );
    }

    public GridPiece GetGridPiece() {
        return m_gridPiece;
    }
}
