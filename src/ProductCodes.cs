using System;
using System.ComponentModel;

namespace KeyLibrary
{
	/// <summary>
	/// Maps each product to its code: the bit position that a license key's properties set for that product
	/// </summary>
	public static class ProductCodes
	{
		/// <summary>
		/// Gets the code of the passed product
		/// </summary>
		/// <param name="product">the product for which to get the code</param>
		/// <returns>the bit position that a license key's properties set for the passed product</returns>
		/// <exception cref="InvalidEnumArgumentException">if product is not a defined <see cref="Products"/> value</exception>
		public static int GetCode(Products product)
		{
			if (!Enum.IsDefined(typeof(Products), product))
			{
				throw new InvalidEnumArgumentException("product", (int)product, typeof(Products));
			}
			return (int)product;
		}

		/// <summary>
		/// Gets the product that has the passed code
		/// </summary>
		/// <param name="code">the bit position that a license key's properties set for the product</param>
		/// <returns>the product with the passed code, or null if no product has it</returns>
		public static Products? GetProduct(int code)
		{
			if (!Enum.IsDefined(typeof(Products), code))
			{
				return null;
			}
			return (Products)code;
		}
	}
}
