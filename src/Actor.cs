using UnityEngine;

/// <summary>
/// Base of ships and spiders: fear, heat, hazards and actor-against-actor hits. Every death ends
/// in Destroy(reason); the reason is what the failure screen and telemetry read ("mine",
/// "hazard", "missile", "enemy", "blackhole", "heat", "electricity", ...). While Invulnerable,
/// damage is avoided instead and OnAvoidDamage is raised.
/// </summary>
public class Actor : MonoBehaviour
{
	public bool isPlayer = false;
	public float fearMax = 1.0f;
	public float fearDecay = 0.5f;			// Fear lost per second
	public float heatMax = 1.0f;			// Heat at which the actor burns up
	public float heatCooling = 0.5f;		// Heat lost per second
	public Effect collideEffect = new Effect();
	public Effect explodeEffect = new Effect();
	public Effect implodeEffect = new Effect();
	public Effect zapEffect = new Effect();

	public delegate void OnAvoidDamageDelegate(string reason, GameObject sourceObject);

	public OnAvoidDamageDelegate OnAvoidDamage;

	private float m_fear;
	private float m_heat;
	private GameObject m_avoidedSource;
	private int m_stepsSinceAvoided = 2;

	public float Fear
	{
		get { return m_fear; }
	}

	public virtual bool Invulnerable
	{
		get { return false; }
	}

	/// <summary>
	/// Unless forced, an invulnerable actor feels no fear.
	/// </summary>
	public void AddFear(float amount, bool force)
	{
		if (force || !Invulnerable)
		{
			m_fear = Mathf.Min(fearMax, m_fear + amount);
		}
	}

	public virtual void Destroy(string reason)
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Each actor of a colliding pair makes this call for itself, so only a is dealt with: a
	/// player hit by any other actor dies as "enemy", and any other hit only shows a's collide
	/// effect.
	/// </summary>
	public static void HandleCollisionPair(Actor a, Actor b, Collision collision)
	{
		if (a.isPlayer && !b.isPlayer)
		{
			a.Explode("enemy", b.gameObject);
		}
		else if (collision.contacts.Length > 0)
		{
			a.collideEffect.EnableEffect(collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal));
		}
	}

	public void Explode(string reason, GameObject sourceObject)
	{
		Kill(reason, sourceObject, explodeEffect);
	}

	/// <summary>
	/// Swallowed when the orbit target is gone and there is nowhere left to go.
	/// </summary>
	public void Implode()
	{
		Kill("blackhole", null, implodeEffect);
	}

	/// <summary>
	/// heat is the amount for this step; the actor burns up once it reaches heatMax.
	/// </summary>
	public void ApplyHeat(float heat, GameObject sourceObject)
	{
		if (Invulnerable)
		{
			AvoidDamage("heat", sourceObject);
			return;
		}

		m_heat += heat;

		if (m_heat >= heatMax)
		{
			Kill("heat", sourceObject, explodeEffect);
		}
	}

	public void Zap(GameObject sourceObject)
	{
		Kill("electricity", sourceObject, zapEffect);
	}

	/// <summary>
	/// A laser fence burns the actor at once, which counts as a heat death.
	/// </summary>
	public void Scorch(GameObject sourceObject)
	{
		Kill("heat", sourceObject, explodeEffect);
	}

	private void Kill(string reason, GameObject sourceObject, Effect effect)
	{
		if (Invulnerable)
		{
			AvoidDamage(reason, sourceObject);
			return;
		}

		effect.EnableEffect(transform.position, transform.rotation);
		Destroy(reason);
	}

	private void AvoidDamage(string reason, GameObject sourceObject)
	{
		// Heat and fences hurt on every physics step. Contact with one source that goes on from
		// step to step counts as a single avoided hit.
		if ((m_stepsSinceAvoided > 1 || sourceObject != m_avoidedSource) && OnAvoidDamage != null)
		{
			OnAvoidDamage(reason, sourceObject);
		}

		m_avoidedSource = sourceObject;
		m_stepsSinceAvoided = 0;
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
	}

	public virtual void OnTriggerStay(Collider other)
	{
	}

	protected virtual void Start()
	{
		collideEffect.PreloadEffect();
		explodeEffect.PreloadEffect();
		implodeEffect.PreloadEffect();
		zapEffect.PreloadEffect();
	}

	protected virtual void FixedUpdate()
	{
		++m_stepsSinceAvoided;
		m_fear = Mathf.Max(0.0f, m_fear - fearDecay * Time.fixedDeltaTime);
		m_heat = Mathf.Max(0.0f, m_heat - heatCooling * Time.fixedDeltaTime);
	}
}
