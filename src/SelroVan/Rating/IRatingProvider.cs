/*
 * Declares a sort order and the data classes for ratings: counter increments, column definitions,
 * ranked rows with per-counter values, and a top list with global counters. Each field carries a
 * DataAttribute code unique within its class, and a RatingColumn sorts descending unless set
 * otherwise.
 */
using System.Collections.Generic;

namespace SelroVan.Rating
{

	public enum Sorting
	{
		ASC,
		DESC,
		NONE,
	}

	[SendableClass]
	public class RatingCounterIncrement
	{
		[DataAttribute(code = 0)]
		public int counterId;

		[DataAttribute(code = 1)]
		public long delta;
	}

	[SendableClass]
	public class RatingColumn
	{
		[DataAttribute(code = 0)]
		public int counterId;

		[DataAttribute(code = 1)]
		public Sorting sorting = Sorting.DESC;
	}

	[SendableClass]
	public class RatingItem
	{
		[DataAttribute(code = 0)]
		public long place;

		[DataAttribute(code = 1)]
		public int accountId;

		[DataAttribute(code = 2)]
		public string name;

		[DataAttribute(code = 3)]
		public int pvpLeague;

		[DataAttribute(code = 4)]
		public Dictionary<int /* stats id*/, long> values;
	}

	[SendableClass]
	public class Rating
	{
		[DataAttribute(code = 0)]
		public List<RatingItem> top;

		[DataAttribute(code = 1)]
		public Dictionary<int, long> globalCounters;
	}
}
