namespace Obratia.Soa.Pipeline
{
	/// <summary>
	/// Represents media metadata.
	/// </summary>
	public class Metadata
	{
		/// <summary>
		/// Every field is a plain string with no validation; an unset field stays null.
		/// </summary>
		string author;
		string comment;
		string copyright;
		/// <summary>
		/// The creation date is kept as a free-form string, so nothing here parses or checks its
		/// format.
		/// </summary>
		string created;
		string description;
		string director;
		string genre;
		string information;
		string keywords;
		string producer;
		string title;

		/// <summary>
		/// Initializes a new instance of the Metadata class.
		/// </summary>
		public Metadata()
		{
		}

		/// <summary>
		/// The author.
		/// </summary>
		public string Author
		{
			get { return author; }
			set { author = value; }
		}

		/// <summary>
		/// The comment.
		/// </summary>
		public string Comment
		{
			get { return comment; }
			set { comment = value; }
		}

		/// <summary>
		/// The copyright.
		/// </summary>
		public string Copyright
		{
			get { return copyright; }
			set { copyright = value; }
		}

		/// <summary>
		/// The creation date.
		/// </summary>
		public string Created
		{
			get { return created; }
			set { created = value; }
		}

		/// <summary>
		/// The description.
		/// </summary>
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>
		/// The director.
		/// </summary>
		public string Director
		{
			get { return director; }
			set { director = value; }
		}

		/// <summary>
		/// The genre.
		/// </summary>
		public string Genre
		{
			get { return genre; }
			set { genre = value; }
		}

		/// <summary>
		/// The information.
		/// </summary>
		public string Information
		{
			get { return information; }
			set { information = value; }
		}

		/// <summary>
		/// The keywords.
		/// </summary>
		public string Keywords
		{
			get { return keywords; }
			set { keywords = value; }
		}

		/// <summary>
		/// The producer.
		/// </summary>
		public string Producer
		{
			get { return producer; }
			set { producer = value; }
		}

		/// <summary>
		/// The title.
		/// </summary>
		public string Title
		{
			get { return title; }
			set { title = value; }
		}
	}
}
