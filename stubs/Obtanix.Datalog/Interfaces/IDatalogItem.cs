// Stand-in for Obtanix.Datalog.Interfaces: a datalog item (one logged variable, its records) and its descriptor.

namespace Obtanix.Datalog.Interfaces
{
	public interface IDatalogItemDescriptor
	{
		string Name { get; }

		/// <summary>
		/// Elements per record: 1 for a scalar item, more for an array item.
		/// </summary>
		uint Length { get; }
	}

	public interface IDatalogItem
	{
		IDatalogItemDescriptor Descriptor { get; }

		/// <summary>
		/// Number of records held.
		/// </summary>
		int Count { get; }
	}
}
