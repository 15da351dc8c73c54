using BelvoRo.Core.Enumerations;

namespace BelvoRo.Core.Models
{
	/// <summary>
	/// Class that represents a knock window model.
	/// </summary>
	public abstract class KnockWindowModel
	{
		#region Instance members

		/// <summary>
		/// Get the BelvoRo.Core.Enumerations.KnockWindowSelect instance this knock window model represents.
		/// </summary>
		public KnockWindowSelect KnockWindow
		{
			// The window is fixed at construction; a different selection needs a new model
			// instance.
			get;
			private set;
		}

		/// <summary>
		/// Get the index that this knock window has in knock cylinder intensity array (for accessing a cylinder knockratio of a specified
		/// knock window).
		/// </summary>
		public int Index
		{
			get
			{
				// Cylinder and reference windows with the same number share one zero-based slot,
				// e.g. Cylinder03 and ReferenceWindow03 both give 2, so Index alone does not tell
				// which kind of window it is.
				switch( KnockWindow )
				{
					case KnockWindowSelect.Cylinder01:
					case KnockWindowSelect.ReferenceWindow01:
						return 0;
					case KnockWindowSelect.Cylinder02:
					case KnockWindowSelect.ReferenceWindow02:
						return 1;
					case KnockWindowSelect.Cylinder03:
					case KnockWindowSelect.ReferenceWindow03:
						return 2;
					case KnockWindowSelect.Cylinder04:
					case KnockWindowSelect.ReferenceWindow04:
						return 3;
					case KnockWindowSelect.Cylinder05:
					case KnockWindowSelect.ReferenceWindow05:
						return 4;
					case KnockWindowSelect.Cylinder06:
					case KnockWindowSelect.ReferenceWindow06:
						return 5;
					case KnockWindowSelect.Cylinder07:
					case KnockWindowSelect.ReferenceWindow07:
						return 6;
					case KnockWindowSelect.Cylinder08:
					case KnockWindowSelect.ReferenceWindow08:
						return 7;
					case KnockWindowSelect.Cylinder09:
					case KnockWindowSelect.ReferenceWindow09:
						return 8;
					case KnockWindowSelect.Cylinder10:
					case KnockWindowSelect.ReferenceWindow10:
						return 9;
					case KnockWindowSelect.Cylinder11:
					case KnockWindowSelect.ReferenceWindow11:
						return 10;
					case KnockWindowSelect.Cylinder12:
					case KnockWindowSelect.ReferenceWindow12:
						return 11;
					case KnockWindowSelect.Cylinder13:
					case KnockWindowSelect.ReferenceWindow13:
						return 12;
					case KnockWindowSelect.Cylinder14:
					case KnockWindowSelect.ReferenceWindow14:
						return 13;
					case KnockWindowSelect.Cylinder15:
					case KnockWindowSelect.ReferenceWindow15:
						return 14;
					case KnockWindowSelect.Cylinder16:
					case KnockWindowSelect.ReferenceWindow16:
						return 15;
					case KnockWindowSelect.Cylinder17:
					case KnockWindowSelect.ReferenceWindow17:
						return 16;
					case KnockWindowSelect.Cylinder18:
					case KnockWindowSelect.ReferenceWindow18:
						return 17;
					case KnockWindowSelect.Cylinder19:
					case KnockWindowSelect.ReferenceWindow19:
						return 18;
					case KnockWindowSelect.Cylinder20:
					case KnockWindowSelect.ReferenceWindow20:
						return 19;
					//Error case
					default:
						// None and any value not listed here give -1, so callers must check for it
						// before using Index on an array.
						return -1;
				}
			}
		}

		#endregion
		#region Constructor

		/// <summary>
		/// Create a new BelvoRo.Core.Models.KnockWindowModel instance.
		/// </summary>
		/// <param name="knockWindow">The BelvoRo.Core.Enumerations.KnockWindowSelect instance this model represents.</param>
		public KnockWindowModel( KnockWindowSelect knockWindow )
		{
			KnockWindow = knockWindow;
		}

		#endregion
		#region Overrides

		/// <summary>
		/// Subclasses override this with a numbered label; only this base version prints the enum
		/// name.
		/// </summary>
		public override string ToString()
		{
			return KnockWindow.ToString();
		}

		#endregion
	}

	/// <summary>
	/// Class that represents a cylinder knock window model.
	/// </summary>
	public sealed class CylinderKnockWindowModel : KnockWindowModel
	{
		#region Instance members

		/// <summary>
		/// Get the index of the engine cylinder this cylinder model represents.
		/// </summary>
		public int Cylinder
		{
			get;
			private set;
		}

		#endregion
		#region Constructor

		/// <summary>
		/// Create a new BelvoRo.Core.Models.CylinderKnockWindowModel instance.
		/// </summary>
		/// <param name="cylinder">The index of the engine cylinder this cylinder model represents.</param>
		public CylinderKnockWindowModel( int cylinder )
			: base( (KnockWindowSelect)cylinder )
		{
			// The number is cast straight to KnockWindowSelect, so any number that does not land
			// on a listed case yields a window whose Index is -1.
			Cylinder = cylinder;
		}

		#endregion
		#region Overrides

		public override string ToString()
		{
			// Shows the number given to the constructor, not the zero-based Index.
			return string.Format( "Cylinder #{0}", Cylinder );
		}

		#endregion
	}

	/// <summary>
	/// Class that represents a reference knock window model.
	/// </summary>
	public sealed class ReferenceKnockWindowModel : KnockWindowModel
	{
		#region Instance members

		/// <summary>
		/// Get the reference window index this reference model represents.
		/// </summary>
		public int ReferenceWindow
		{
			get;
			private set;
		}

		#endregion
		#region Constructor

		/// <summary>
		/// Create a new BelvoRo.Core.Models.ReferenceKnockWindowModel instance.
		/// </summary>
		/// <param name="referenceWindow">The reference window index this reference model represents.</param>
		public ReferenceKnockWindowModel( int referenceWindow )
			: base( (KnockWindowSelect)( referenceWindow + 20 ) )
		{
			// Reference windows sit 20 above the cylinder numbering in KnockWindowSelect, e.g.
			// reference window 3 is cast from 23.
			ReferenceWindow = referenceWindow;
		}

		#endregion
		#region Overrides

		public override string ToString()
		{
			return string.Format( "Reference #{0}", ReferenceWindow );
		}

		#endregion
	}

	/// <summary>
	/// Class that represents a 'None-Selection' Knockwindow model.
	/// </summary>
	public sealed class NoneKnockWindowModel : KnockWindowModel
	{
		#region Constructor

		/// <summary>
		/// Create a new BelvoRo.Core.Models.NoneKnockWindowModel instance.
		/// </summary>
		public NoneKnockWindowModel()
			: base( KnockWindowSelect.None )
		{
		}

		#endregion
		#region Overrides

		public override string ToString()
		{
			return "None";
		}

		#endregion
	}
}
