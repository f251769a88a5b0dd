/*
 * Carries progress figures for one user and one product. These are totals for questions, correct
 * answers, attempts and pages, plus pages completed, three decimal percentages, an action date,
 * days since online, the product name and current status text. The percentages are stored as
 * received and none is computed from the counts here, so PercentPagesComplete need not equal
 * PagesComplete divided by TotalPages. Every setter stores its field and then calls
 * OnPropertyChanged with the property name.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
	public class SingleUserCourseStat : NotifyChangedProperty
	{
		int _singleId;
		[JsonProperty("SingleId")]
		public int SingleId
		{
			get { return _singleId; }
			set
			{
				_singleId = value;
				OnPropertyChanged("SingleId");
			}
		}
		int _productId;
		[JsonProperty("ProductId")]
		public int ProductId
		{
			get { return _productId; }
			set
			{
				_productId = value;
				OnPropertyChanged("ProductId");
			}
		}
		/// <summary>
		/// All the counts are ints and default to 0 when missing, so a TotalQuestions of 0 cannot
		/// tell a course with no questions from a missing key.
		/// </summary>
		int _totalQuestions;
		[JsonProperty("TotalQuestions")]
		public int TotalQuestions
		{
			get { return _totalQuestions; }
			set
			{
				_totalQuestions = value;
				OnPropertyChanged("TotalQuestions");
			}
		}
		int _totalCorrect;
		[JsonProperty("TotalCorrect")]
		public int TotalCorrect
		{
			get { return _totalCorrect; }
			set
			{
				_totalCorrect = value;
				OnPropertyChanged("TotalCorrect");
			}
		}
		int _totalAttempts;
		[JsonProperty("TotalAttempts")]
		public int TotalAttempts
		{
			get { return _totalAttempts; }
			set
			{
				_totalAttempts = value;
				OnPropertyChanged("TotalAttempts");
			}
		}
		int _totalPages;
		[JsonProperty("TotalPages")]
		public int TotalPages
		{
			get { return _totalPages; }
			set
			{
				_totalPages = value;
				OnPropertyChanged("TotalPages");
			}
		}
		int _pagesComplete;
		[JsonProperty("PagesComplete")]
		public int PagesComplete
		{
			get { return _pagesComplete; }
			set
			{
				_pagesComplete = value;
				OnPropertyChanged("PagesComplete");
			}
		}
		/// <summary>
		/// A decimal keeps the sent figure exactly. If a caller computed pages from TotalPages 8
		/// and PagesComplete 3 on a 0 to 100 scale, it would get 37.5, but this property only holds
		/// whatever the JSON carries.
		/// </summary>
		decimal _percentQuestionsComplete;
		[JsonProperty("PercentQuestionsComplete")]
		public decimal PercentQuestionsComplete
		{
			get { return _percentQuestionsComplete; }
			set
			{
				_percentQuestionsComplete = value;
				OnPropertyChanged("PercentQuestionsComplete");
			}
		}
		decimal _percentPagesComplete;
		[JsonProperty("PercentPagesComplete")]
		public decimal PercentPagesComplete
		{
			get { return _percentPagesComplete; }
			set
			{
				_percentPagesComplete = value;
				OnPropertyChanged("PercentPagesComplete");
			}
		}
		/// <summary>
		/// ActionDate is a non-nullable DateTime, so a missing key leaves 0001-01-01 rather than
		/// null.
		/// </summary>
		DateTime _actionDate;
		[JsonProperty("ActionDate")]
		public DateTime ActionDate
		{
			get { return _actionDate; }
			set
			{
				_actionDate = value;
				OnPropertyChanged("ActionDate");
			}
		}
		/// <summary>
		/// DaysSinceOnline is stored as given, with no lower or upper bound applied.
		/// </summary>
		int _daysSinceOnline;
		[JsonProperty("DaysSinceOnline")]
		public int DaysSinceOnline
		{
			get { return _daysSinceOnline; }
			set
			{
				_daysSinceOnline = value;
				OnPropertyChanged("DaysSinceOnline");
			}
		}
		string _product;
		[JsonProperty("Product")]
		public string Product
		{
			get { return _product; }
			set
			{
				_product = value;
				OnPropertyChanged("Product");
			}
		}
		/// <summary>
		/// CurrentStatus is free text, and the code maps it to no fixed set of values.
		/// </summary>
		string _currentStatus;
		[JsonProperty("CurrentStatus")]
		public string CurrentStatus
		{
			get { return _currentStatus; }
			set
			{
				_currentStatus = value;
				OnPropertyChanged("CurrentStatus");
			}
		}
		/// <summary>
		/// PercentQuestionsCorrect differs from PercentQuestionsComplete by one word, but the keys
		/// are distinct, so each maps only to its own property.
		/// </summary>
		decimal _percentQuestionsCorrect;
		[JsonProperty("PercentQuestionsCorrect")]
		public decimal PercentQuestionsCorrect
		{
			get { return _percentQuestionsCorrect; }
			set
			{
				_percentQuestionsCorrect = value;
				OnPropertyChanged("PercentQuestionsCorrect");
			}
		}
	}
}
