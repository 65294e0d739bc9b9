using System;
using System.Xml.Serialization;

namespace cWBlEhZ
{
	/// <summary>
	/// Definition file for custom session re-split, e.g. to form extra ETH, RTH or IB sessions from IntraDay session bars
	/// </summary>
	[XmlType(TypeName="CustomSessionSplit")]
	public class CustomSessionSplit
	{
		/// <summary>
		/// Holds neither fractional seconds nor a UTC offset, so milliseconds are lost on a round
		/// trip through XML.
		/// </summary>
		const string XMLTIMEFORMAT = "yyyy-MM-ddTHH:mm:ss";

		string		_name;
		DateTime	_begin;
		DateTime	_end;
		
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor.
		/// </summary>
		public CustomSessionSplit() { }
		
		public CustomSessionSplit(DateTime begin, DateTime end, string name)
		{
			Name  = name;
			Begin = begin;
			End   = end;
		}

		/// <summary>
		/// Session name or custom name
		/// </summary>
		[XmlElement("Name")]
		public string Name {
			get { return _name; }
			set { _name = value; }
		}
		
		/// <summary>
		/// The time when this session split starts.
		/// </summary>
		[XmlIgnore]
		public DateTime Begin {
			get { return _begin; }
			set { _begin = value; }
		}
		
		/// <summary>
		/// The time when this session split ends.
		/// </summary>
		[XmlIgnore]
		public DateTime End {
			get { return _end; }
			set { _end = value; }
		}

		/// <summary>
		/// The time when this session split starts.
		/// </summary>
		[XmlElement("Begin")]
		public string BeginXml {
			// Written as local wall-clock time with no offset, so the stored text depends on the
			// time zone of the machine that saved it.
			get { return _begin.ToLocalTime().ToString(XMLTIMEFORMAT); }
			// The parsed text has no zone, so it is taken as local time and stored as UTC.
			set { _begin = DateTime.ParseExact(value, XMLTIMEFORMAT, null).ToUniversalTime(); }
		}
		
		/// <summary>
		/// The time when this session split ends.
		/// </summary>
		[XmlElement("End")]
		public string EndXml {
			get { return _end.ToLocalTime().ToString(XMLTIMEFORMAT); }
			set { _end = DateTime.ParseExact(value, XMLTIMEFORMAT, null).ToUniversalTime(); }
		}
	}
}
