/*
 * Holds a course entry for content management: id, title, display order, icon and launch URLs,
 * editable and admin flags, a course type and a table id. No JsonProperty attributes appear, so a
 * serializer sees names such as Order_Id and Icon_Url unchanged unless its settings rename them.
 * Each setter stores the value and then calls OnPropertyChanged with the property name.
 */
using Bravatec.Core.Interfaces.Api;
using System;

namespace Bravatec.Core.Models.Api.ContentManagement
{
    public class CourseManagement : NotifyChangedProperty, IItem
    {
        /// <summary>
        /// Nullable, like the Id of the other IItem models here, so an entry may carry no id.
        /// </summary>
        private long? _id;
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// A nullable int, so null stands for no order value, while Table_Id below is a plain int
        /// that defaults to 0.
        /// </summary>
        private int? _orderId;
        public int? Order_Id
        {
            get { return _orderId; }
            set
            {
                _orderId = value;
                OnPropertyChanged("Order_Id");
            }
        }

        private string _iconUrl;
        public string Icon_Url
        {
            get { return _iconUrl; }
            set
            {
                _iconUrl = value;
                OnPropertyChanged("Icon_Url");
            }
        }

        private string _launchUrl;
        public string Launch_Url
        {
            get { return _launchUrl; }
            set
            {
                _launchUrl = value;
                OnPropertyChanged("Launch_Url");
            }
        }

        private bool _editable;
        public bool Editable
        {
            get { return _editable; }
            set
            {
                _editable = value;
                OnPropertyChanged("Editable");
            }
        }

        /// <summary>
        /// Resolves to Bravatec.Core.Enums.Api.Courses.Type through the enclosing namespace; when
        /// unset it holds the enum's zero value.
        /// </summary>
        private Enums.Api.Courses.Type _type;
        public Enums.Api.Courses.Type Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        private int _tableid;
        public int Table_Id
        {
            get { return _tableid; }
            set
            {
                _tableid = value;
                OnPropertyChanged("Table_Id");
            }
        }

        private bool _admin;
        public bool Admin
        {
            get { return _admin; }
            set { _admin = value; OnPropertyChanged("Admin"); }
        }

    }
}
