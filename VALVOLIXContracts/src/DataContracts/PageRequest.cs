using System;
using Helpers.Utils.Xml;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Information for paging request (one part of page).
	/// </summary>
	public class PageRequest
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PageRequest"/> class.
		/// </summary>
		public PageRequest()
		{
			this.StartIndex = 0;
			// Defaults are a start index of 0 and a page size of 30.
			this.PageSize = 30;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PageRequest"/> class.
		/// </summary>
		public PageRequest(Type dataType, string filter = null, string order = null)
			: this(null, dataType, filter, order)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PageRequest"/> class.
		/// </summary>
		public PageRequest(object parent, Type dataType, string filter = null, string order = null)
			: this()
		{
			if (parent != null)
			{
				this.ParentDataType = parent.GetType().ToString();
				// The parent is carried as XML without namespaces, with its full type name
				// alongside.
				this.ParentData = XmlTools.Serialize(parent, withNamespaces: false);
			}

			// A null dataType throws here.
			this.DataType = dataType.ToString();
			this.Filter = filter;
			this.Order = order;
		}

		public PageRequest(PageRequest previousPageRequest)
			: this()
		{
			this.DataType = previousPageRequest.DataType;
			this.Filter = previousPageRequest.Filter;
			this.Order = previousPageRequest.Order;
			this.ParentData = previousPageRequest.ParentData;
			this.ParentDataType = previousPageRequest.ParentDataType;
			// The start index advances by the previous page size. For example, start 30 with size
			// 30 gives 60. PageSize, Count and Data are not copied, so the new request gets the
			// default size of 30.
			this.StartIndex = previousPageRequest.StartIndex + previousPageRequest.PageSize;
		}

		/// <summary>
		/// Gets (sets) the total.
		/// </summary>
		public int Count { get; set; }

		/// <summary>
		/// Gets (sets) the data.
		/// </summary>
		public string Data { get; set; }

		/// <summary>
		/// Gets (sets) the type of data.
		/// </summary>
		public string DataType { get; set; }

		/// <summary>
		/// Gets (sets) the filter.
		/// </summary>
		public string Filter { get; set; }

		/// <summary>
		/// Gets (sets) the order.
		/// </summary>
		public string Order { get; set; }

		/// <summary>
		/// Gets (sets) the size of the page.
		/// </summary>
		public int PageSize { get; set; }

		/// <summary>
		/// Gets (sets) the parent.
		/// </summary>
		public string ParentData { get; set; }

		/// <summary>
		/// Gets (sets) the type of the parent data.
		/// </summary>
		public string ParentDataType { get; set; }

		/// <summary>
		/// Gets (sets) the index of the start.
		/// </summary>
		public int StartIndex { get; set; }

		public override bool Equals(object obj)
		{
			var compareRequest = obj as PageRequest;
			if (compareRequest == null)
			{
				return false;
			}

			// ParentData, Count and Data are ignored when comparing.
			return this.DataType == compareRequest.DataType &&
				this.Filter == compareRequest.Filter &&
				this.Order == compareRequest.Order &&
				this.ParentDataType == compareRequest.ParentDataType &&
				this.StartIndex == compareRequest.StartIndex &&
				this.PageSize == compareRequest.PageSize;
		}

		public override int GetHashCode()
		{
			return new { this.DataType, this.Filter, this.Order, this.ParentDataType, this.StartIndex, this.PageSize }.GetHashCode();
		}

		/// <summary>
		/// Determines whether the filter is empty.
		/// </summary>
		public bool IsEmptyFilter()
		{
			// A null or empty filter counts as empty. Whitespace does not.
			return String.IsNullOrEmpty(this.Filter);
		}

		/// <summary>
		/// Determines whether this page is first.
		/// </summary>
		public bool IsFirst()
		{
			return this.StartIndex == 0;
		}

		/// <summary>
		/// Determines whether this page is last.
		/// </summary>
		public bool IsLast()
		{
			// Count 12 with size 30 is last. Count 30 with size 30 is not, so one more request
			// follows.
			return this.Count < this.PageSize;
		}
	}
}
