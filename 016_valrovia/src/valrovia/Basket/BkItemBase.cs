/*
 * Base for an item in the basket. The visual object m_GO holds the item's position, rotation and
 * rigidbody. The non-trigger colliders on this component's own object switch on and off with
 * physics. Subclasses give a model name and may react to basket motion. Destroy removes only m_GO,
 * and isAlive checks for it. Items start with physics off.
 */
using UnityEngine;

namespace VALROVIA.Basket
{
	public abstract class BkItemBase : Touchable
	{
		// Method
		public abstract string	GetModelNameStr();

		public	enum ModelType
		{
			Positiv,
			Zero,
			Negativ,
			Trace,
		};

		public static ModelType	GetModelType( float Val )
		{
			// The sign of the value picks the type: exactly 0 gives Zero, and Trace is never
			// returned here.
			if ( Val > 0 ) return ModelType.Positiv;
			if ( Val < 0 ) return ModelType.Negativ;
			return ModelType.Zero;
		}

		//---------------------

		void Start()
		{
			if( m_GO == null )
			{
				// If no visual is assigned, the first SpriteRenderer on this object or its
				// children becomes m_GO.
				m_GO = GetComponentInChildren<SpriteRenderer>().gameObject;
			}

			m_Rigidbody = GetComponent<Rigidbody>();
			ActivatePhysic( false );
		}

		public virtual void		Destroy()
		{
			GameObject.Destroy( m_GO );
			m_GO = null;
		}

		public bool				isAlive()
		{
			return m_GO != null;
		}

		public virtual Vector3	GetPos()
		{
			return m_GO.transform.position;
		}

		public virtual Vector3	GetLocalPos()
		{
			return m_GO.transform.localPosition;
		}

		public virtual void		SetPos( Vector3 P )
		{
			m_GO.transform.position = P;
			m_Pos = P;
		}

		public virtual void		SetLocalPos( Vector3 P )
		{
			m_GO.transform.localPosition = P;
			// m_Pos always holds the world position, even when the item is placed with local
			// coordinates.
			m_Pos = m_GO.transform.position;
		}

		public virtual void		SetIsInBasket( bool _b )
		{
		}

		public virtual void		ActivatePhysic( bool _b )
		{
			Rigidbody	Rigid = m_GO.GetComponentInChildren<Rigidbody>();
			if ( Rigid )
			{
				// With physics off the body is kinematic, so only code moves it.
				Rigid.isKinematic = !_b;
			}

			Collider[]	CollList = gameObject.GetComponents<Collider>();
			for ( int i = 0 ; i < CollList.Length ; ++i )
			{
				if ( CollList[i].isTrigger == false )
					CollList[i].enabled = _b; // (r is not a collider trigger)
			}
		}

		public virtual BkItemBase	CopyToZero( BkModelBase _Model )
		{
			// The copy is a Zero-type item at the same local spot, under the same parent and in
			// the same column.
			m_Pos = m_GO.transform.localPosition;
			BkItemBase	Zero = _Model.CreateItem( m_GO.transform.parent.gameObject , m_Pos , m_Column , ModelType.Zero );
			Zero.gameObject.SetActive( true );
			return Zero;
		}

		//--------------------------------
		// Effects

		public virtual void	FX_BasketMove( float Dx )
		{ }

		public virtual void	FX_Shake( float t )
		{
			Vector3	Rot = Vector3.zero;
			Rot.z = Mathf.Sin( t * 20 ) * Mathf.Sin( t * 3 );
			// Cubing keeps the sign but flattens small values: a product of 0.5 gives 15 × 0.125 =
			// 1.875°, and the extremes reach ±15°.
			Rot.z = 15 * Rot.z * Rot.z * Rot.z;
			m_GO.transform.eulerAngles = Rot;
		}

		//--------------------------------

		public bool				m_IsInHand;
		public bool				m_IsInAnimation;
		public int				m_Column; // Use with 'bukect' Model --> Acces to the correct table of Level
		public ModelType		m_ModelType;

		public float			m_Value;

		public Vector3			m_Pos;
		protected Rigidbody		m_Rigidbody;

		public string			m_ModelNameStr;

		public bool				m_AlreadyClicked;

		public GameObject		m_GO;

		public bool				m_ApplyCount = false;
	}
}
