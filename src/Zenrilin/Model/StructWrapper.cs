/*
 * Reference wrapper around a struct, which lets a value type be null. It provides implicit
 * conversions to and from T and T?.
 */
using System;

namespace Zenrilin.Model {

	public class StructWrapper<T> where T : struct {
		
		internal T value;

		/// <summary>
		/// Copy constructor; a null argument throws NullReferenceException.
		/// </summary>
		public StructWrapper(StructWrapper<T> value) {
			this.value = value.value;
		}

		public StructWrapper(T value) {
			this.value = value;		
		}
		
		public T Value {
			get { return this.value; }
		}

		public static implicit operator T?(StructWrapper<T> value) {
			return value == null ? (T?) null : value.value;
		}

		/// <summary>
		/// Converting a null wrapper directly to T throws InvalidOperationException. Convert to T?
		/// instead to get null.
		/// </summary>
		public static implicit operator T(StructWrapper<T> value) {
			if (value == null) throw new InvalidOperationException("Null.");
			return value.value;
		}
		
		public static implicit operator StructWrapper<T>(T value) {
			return new StructWrapper<T>(value);
		}

		/// <summary>
		/// A T? without a value becomes a null wrapper rather than a wrapper holding the default
		/// value.
		/// </summary>
		public static implicit operator StructWrapper<T>(T? value) {
			return value.HasValue ? new StructWrapper<T>(value.Value) : null;
		}
	}
}
