using System.Collections.Generic;
using System.Text;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Search terms nested by their BeginGroup and EndGroup marks, for the query forms that need
	/// the nesting spelled out. Each item is a term or a nested group; the operator of an item is
	/// that of its first term.
	/// </summary>
	public class SearchTermGroupCollection : List<object>
	{
		SearchTermOperator Operator
		{
			get
			{
				if(Count == 0) return SearchTermOperator.And;
				return this[0] is SearchTerm term ? term.Operator : ((SearchTermGroupCollection)this[0]).Operator;
			}
		}

		/// <summary>
		/// Fills this collection from the terms; an unclosed group ends with the terms.
		/// </summary>
		public void CreateGroup(IEnumerable<SearchTerm> searchTerms)
		{
			var stack = new Stack<SearchTermGroupCollection>();
			var current = this;
			foreach(var term in searchTerms)
			{
				if(term.BeginGroup)
				{
					var group = new SearchTermGroupCollection();
					current.Add(group);
					stack.Push(current);
					current = group;
				}
				current.Add(term);
				if(term.EndGroup && stack.Count > 0)
					current = stack.Pop();
			}
		}

		/// <summary>
		/// A prefix query: "@and A B" for two items, nested to the left for more.
		/// </summary>
		public string ToZ3950QueryString(Transformer transformer)
		{
			string result = null;
			for(int i = 0; i < Count; i++)
			{
				var item = this[i] is SearchTerm term ? term.ToZ3950QueryString(transformer) : ((SearchTermGroupCollection)this[i]).ToZ3950QueryString(transformer);
				if(result == null)
				{
					result = item;
					continue;
				}
				var op = this[i] is SearchTerm t ? t.Operator : ((SearchTermGroupCollection)this[i]).Operator;
				result = string.Format("@{0} {1} {2}", op == SearchTermOperator.Or ? "or" : op == SearchTermOperator.Not ? "not" : "and", result, item);
			}
			return result ?? string.Empty;
		}

		/// <summary>
		/// A readable query, e.g. "Title:Farm AND (Author:Lind OR Author:Berg)", with the
		/// catalogue's words for the operators.
		/// </summary>
		public string ToPlainQueryString(SearchAttributeCollection searchAttributes)
		{
			var builder = new StringBuilder();
			for(int i = 0; i < Count; i++)
			{
				SearchTermOperator op;
				string item;
				if(this[i] is SearchTerm term)
				{
					op = term.Operator;
					item = term.SearchAttributeType + ":" + term.Text;
				}
				else
				{
					var group = (SearchTermGroupCollection)this[i];
					op = group.Operator;
					item = "(" + group.ToPlainQueryString(searchAttributes) + ")";
				}
				if(i > 0)
					builder.Append(' ').Append(op == SearchTermOperator.Or ? searchAttributes.OrValue : op == SearchTermOperator.Not ? searchAttributes.NotValue : searchAttributes.AndValue).Append(' ');
				builder.Append(item);
			}
			return builder.ToString();
		}
	}
}
