/*
 * Animates coin rewards. A scene singleton pools coin sprites. Each request waits for the end of
 * the frame, pops coins up around a start point and flies them along a spline to coinTarget. It
 * then fades them and credits the HUD as each one vanishes. TryShowCoins does nothing while no
 * instance is alive, and coinsScored, shared across calls, gives every coin its own depth.
 */
using UnityEngine;
using System.Collections;

public class EffectsController : MonoBehaviour
{
    public GameObject		coinPrefab;
    public Transform		coinTarget;
    
    public LevelPackHUD		hud;

    public static EffectsController	Instance;

    /// <summary>
    /// Incremented before use, so the first coin sits at z = 10; it is never reset, so coins keep
    /// stacking 0.02 deeper across calls.
    /// </summary>
    int		coinsScored = -1;

    //-------------------------------------------------------------------------
    //Methods: public
    //-------------------------------------------------------------------------
    private void Awake()
    {
        Instance = this;

        SpawnPool.AddObjectToPool( coinPrefab, 200 );
    }

    //-------------------------------------------------------------------------
    void OnDestroy()
    {
        Instance = null;
    }

    //-------------------------------------------------------------------------
    public static void TryShowCoins( int coinsToAdd, Vector3 startPos )
    {
        if ( Instance != null )
            Instance.CoinsFlyCoroutine( coinsToAdd, startPos );
    }

    //-------------------------------------------------------------------------
    public void CoinsFlyCoroutine( int coinsToAdd, Vector3 startPos ) 
    {
        StartCoroutine( CoCoinsFly( coinsToAdd, startPos ) );
    }
    
    //-------------------------------------------------------------------------
    public IEnumerator CoCoinsFly( int coinsToAdd, Vector3 startPos )
    {
        yield return new WaitForEndOfFrame();

        CoinFly( coinsToAdd, startPos );
    }

    //-------------------------------------------------------------------------
    public void CoinFly( int coinsToAdd, Vector3 startPos )
	{
        int coinValue = 1;

        int coinsCount = coinsToAdd;
        // Rewards over 50 become coinsCount coins worth coinValue each, i being the smallest
        // divisor from 2 upward that leaves at most 50 coins, so the sum stays exact: 120 gives 40
        // coins of 3, and a prime such as 53 gives one coin of 53.
        if ( coinsCount > 50 )
        {
            int i = 2;
            while ( coinsCount % i != 0 || coinsCount / i > 50 )
                i++;

            coinValue = i;
            coinsCount = coinsCount / i;
        }

        Vector3 realPos;
        Vector3 targetPos = coinTarget.transform.position;

        float localSize = coinPrefab.transform.localScale.x;
        float delay = 0f;

        for ( int i = 0; i < coinsCount; i++ )
        {
            _getRandomizedPosition( startPos, out realPos );

            GameObject coin = SpawnPool.GetNextObject( coinPrefab, true );
            coin.transform.localRotation = Quaternion.identity;

            realPos.z = 10f + 0.02f * ++coinsScored;
            targetPos.z = realPos.z;

            Transform trans = coin.transform;

            LeanTween.value( coin, 0f, localSize, 0.25f ).setDelay( delay ).setEase( LeanTweenType.easeInCubic ).setOnUpdate( ( float value ) =>
                {
                    trans.localScale = Vector3.one * value;
                } );
            coin.transform.position = realPos;

            //-----------------------------------------------------------------
            Vector3 dir = realPos - targetPos;
            dir.z = 0f;
            dir.Normalize();

            Vector3 dir1 = Quaternion.Euler( 0f, 0f, Random.Range( -35, 35 ) ) * dir;
            Vector3 dir2 = Quaternion.Euler( 0f, 0f, Random.Range( -90, -120 ) ) * dir;

            // The first and last entries are the spline's end control points; the coin runs from
            // realPos to targetPos, and the randomly rotated directions bend its start and end.
            Vector3[] spline = new Vector3[] {
							dir1 * 15f,
							realPos,
							targetPos,
							dir2 * 15f,
						};

            // The flight starts 0.6 s after the coin appears and ends at 1.35 s + delay, just as
            // the fade-out below begins.
            LTDescr tween = LeanTween.moveSpline( coin, spline, 0.75f ).setDelay( 0.6f + delay );

            // Every coin plays a sound when there are 15 or fewer, otherwise only every fifth coin
            // does.
            if ( coinsCount <= 15 || i % 5 == 0 )
                tween.setOnComplete( _playCoinSound );

            LeanTween.rotateZ( coin, 90f, 0.4f ).setDelay( 0.8f + delay );

            //-----------------------------------------------------------------
            SpriteRenderer sp = coin.GetComponent<SpriteRenderer>();
            sp.color = new Color( 1f, 1f, 1f, 0f );

            LeanTween.value( coin, 0f, 1f, 0.3f ).setDelay( delay ).setOnUpdate( ( float t ) =>
                {
                    sp.color = new Color( 1f, 1f, 1f, t );
                } );

            // The HUD is credited only when this fade finishes, one coinValue per coin; then the
            // coin's tweens are cancelled and it is deactivated.
            LeanTween.alpha( coin, 0f, 0.2f ).setDelay( 1.35f + delay ).setOnComplete(() =>
                {
                    hud.AddCoins(coinValue);
                    LeanTween.cancel( coin );
                    coin.SetActive(false);
                } );

            //-----------------------------------------------------------------
            float koeff = Mathf.Pow( coinsToAdd, 0.27272727272f );
            delay += ( 0.15f / koeff );
        }
    }

    //-------------------------------------------------------------------------
    //Methods: private
    //-------------------------------------------------------------------------
    private void _playCoinSound()
    {
        SoundController.Instance.PlaySound( Sounds.COIN_COLLECTED, 1f );
    }

    //-------------------------------------------------------------------------
    private void _getRandomizedPosition( Vector3 origin, out Vector3 pos )
    {
        float u = Random.Range( 0f, 1f );
        float v = Random.Range( 0f, 1f );

        // Keeping v as the larger value makes the radius denser further out, and u/v is uniform,
        // so points spread evenly over a disc of radius 0.75 around origin.
        if ( v < u )
        {
            float temp = v;

            v = u;
            u = temp;
        }

        pos.x = v * 0.75f * Mathf.Cos( 2.0f * Mathf.PI * u / v );
        pos.y = v * 0.75f * Mathf.Sin( 2.0f * Mathf.PI * u / v );
        pos.z = 0f;

        pos = origin + pos;
    }
}
