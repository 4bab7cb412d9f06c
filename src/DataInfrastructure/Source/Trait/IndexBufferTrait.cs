using System;
using System.Diagnostics.Contracts;

namespace NationalInstruments.DataInfrastructure
{
	/// <summary>
	/// A trait representing a buffer containing ordered index values. You can index other buffers using indices from index buffer.
	/// </summary>
	[Serializable]
	public sealed class IndexBufferTrait : Trait
	{
		private IndexBufferTrait()
			: base(TraitScope.BufferScope)
		{
		}

		/// <summary>Defines an immutable instance of the IndexBufferTrait so we don't have to keep reallocating it.</summary>
		/// <remarks>This trait must be used when the Index Buffer is a Buffer of Int32</remarks>
		public static readonly IndexBufferTrait Instance = new IndexBufferTrait();

		/// <inheritdoc/>
		protected override Trait SliceCore(TraitScope newScope, Int32 offset)
		{
			return null;
		}

		/// <inheritdoc/>
		protected override bool LocalEquals(Trait other)
		{
			return other is IndexBufferTrait;
		}

		/// <inheritdoc/>
		protected override Int32 GetLocalHashCode()
		{
			return 0;
		}

		/// <inheritdoc/>
		[Pure]
		public override string ToString()
		{
			return  "Index Buffer";
		}
	}
}
