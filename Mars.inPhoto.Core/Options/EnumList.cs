/*
 * Builds a list pairing each value of enum type T with display text, in the order Enum.GetValues
 * returns them. The text comes from the value's first DescriptionAttribute and can be localized by
 * using that text as a key into a ResourceManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace Mars.inPhoto.Core.Options
{
	public class EnumItem<T>
	{
		private T enumParameter;
		private string description;

		public EnumItem( T enumParameter, string description )
		{
			this.enumParameter = enumParameter;
			this.description = description;
		}
		public T EnumParameter
		{
			get { return enumParameter; }
			set { enumParameter = value; }
		}
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

	}

	public class EnumList<T>
	{
		public static IList<EnumItem<T>> GetEnumItemList( ResourceManager rm ) // rm - опциональный параметр 
		{
			IList<EnumItem<T>> items = new List<EnumItem<T>>();
			foreach ( T itemEnum in Enum.GetValues( typeof( T ) ) )
			{
				var description = GetEnumParameterDescription( itemEnum, rm );
				var item = new EnumItem<T>(itemEnum, description);
				items.Add( item );
			}
			return items;
		}

		/// <summary>
		/// Fallback order: with no attribute, the value's name is used. With a null rm or an empty
		/// description, the attribute text is used as is. If the resource lookup gives null or
		/// empty, the attribute text is kept. Otherwise the localized string is returned.
		/// </summary>
		private static string GetEnumParameterDescription(T enumItem, ResourceManager rm)
		{
			var fi = enumItem.GetType().GetField(enumItem.ToString());
			var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (attributes.Length == 0)
			{
				return enumItem.ToString();
			}

			var descr = attributes[0].Description;
			if (rm == null || string.IsNullOrEmpty(descr))
			{
				return descr;
			}

			var retValue = rm.GetString(descr);
			if (string.IsNullOrEmpty(retValue))
			{
				return descr;
			}

			return retValue;
		}

	}
}
