using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Base of the fetchers. A fetcher overrides Fetch or FetchAsync; each default runs the other.
	/// Query defaults to what the property asks for: the query built from the search terms (each
	/// term's text cleaned by the catalogue's rules), or the file name of a file import.
	/// </summary>
	public abstract class Fetcher : MarshalByRefObject, IFetcher
	{
		string _query;

		~Fetcher()
		{
			Dispose(false);
		}

		public IDisposable Context { get; set; }

		public DataExchangeProperty DataExchangeProperty { get; set; }

		public bool IsDisposed { get; protected set; }

		public virtual string Query
		{
			get
			{
				if(_query == null)
				{
					if(DataExchangeProperty is OnlineImportDataExchangeProperty online && Transformer?.OnlineImportSettings != null)
						_query = online.SearchTerms.ToQueryString(Transformer);
					else if(DataExchangeProperty is FileImportDataExchangeProperty file)
						return file.FileName;
				}
				return _query;
			}
			set
			{
				_query = value;
			}
		}

		public Transformer Transformer { get; set; }

		public virtual IFetchResultSet Fetch()
		{
			return Task.Run(() => FetchAsync(CancellationToken.None)).GetAwaiter().GetResult();
		}

		public virtual Task<IFetchResultSet> FetchAsync(CancellationToken token)
		{
			return Task.Run(() => Fetch(), token);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(IsDisposed) return;
			IsDisposed = true;
			if(disposing && Context != null)
			{
				Context.Dispose();
				Context = null;
			}
		}
	}
}
