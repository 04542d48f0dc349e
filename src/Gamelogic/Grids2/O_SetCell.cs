/*
 * Records whether a cannon may be placed on this grid cell and which cannon kind it holds; Color
 * and Sprite read and write the SpriteRenderer on the same GameObject on every access.
 */
using UnityEngine;
using ZennoVia;
using static ZennoVia.EnumList;

namespace Gamelogic.Grids2
{
	public class O_SetCell : TileCell
	{
		[SerializeField]
		private Color color;
		private Color sprite;

		public void SetState ( bool isSettable )
		{
			this.IsSettable = isSettable;
		}

		/// <summary>
		/// Stores the kind and shows its sprite at once; cannonType starts as EMPTY until this is
		/// called.
		/// </summary>
		public void SetType ( CANNON_KIND cannonKind, Sprite cannonSprite )
		{
			this.cannonType = cannonKind;
			this.Sprite = cannonSprite;
		}

		public bool IsSettable
		{
			get; set;
		}

		public CANNON_KIND cannonType = CANNON_KIND.EMPTY;

		public Color Color
		{
			get
			{
				return this.GetComponent<SpriteRenderer>().color;
			}

			set
			{
				this.GetComponent<SpriteRenderer>().color = value;
			}
		}

		public Sprite Sprite
		{
			get
			{
				return this.GetComponent<SpriteRenderer>().sprite;
			}

			set
			{
				this.GetComponent<SpriteRenderer>().sprite = value;
			}
		}
	}
}
