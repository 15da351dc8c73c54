// Stand-in for Obtanix.Datalog.Common.DatalogUpload: the items and records of one upload of a datalog.

using System;
using System.Collections;
using System.Collections.Generic;
using Obtanix.Datalog.Interfaces;

namespace Obtanix.Datalog.Common
{
	public sealed class DatalogUpload : IEnumerable<IDatalogItem>
	{
		private readonly List<IDatalogItem> mItems;

		internal DatalogUpload( string name, List<IDatalogItem> items )
		{
			Id = Guid.NewGuid().ToString();
			Name = name;
			Timestamp = DateTime.Now;
			mItems = items;
		}

		/// <summary>
		/// Identifies this upload among all uploads.
		/// </summary>
		public string Id { get; }

		/// <summary>
		/// Name of the datalog uploaded.
		/// </summary>
		public string Name { get; }

		public DateTime Timestamp { get; }

		public IEnumerator<IDatalogItem> GetEnumerator()
		{
			return mItems.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
