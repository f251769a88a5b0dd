using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api
{
    /// <summary>
    /// Object generica relacionado a las respuestas de la API. Indica si una operacion se ha ejecutado de forma correcta o no (result) y el id del objeto asociado.
    /// </summary>
    public class GenericResultObject : NotifyChangedProperty
    {
        /// <summary>
        /// Indica si la operación se realizó correctamente
        /// </summary>
        private Boolean _result;

        /// <summary>
        /// Indica si la operación se realizó correctamente
        /// </summary>
        public Boolean Result { get { return _result; } set { _result = value; OnPropertyChanged("Result"); } }

        /// <summary>
        ///  Identificador del objecto asociado.
        /// </summary>
        private Int32? _id;

        /// <summary>
        ///  Identificador del objecto asociado.
        /// </summary>
        public Int32? Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }

        /// <summary>
        /// Details is null until assigned; consumers should check for null before reading messages.
        /// </summary>
        private List<string> _details;

        public List<string> Details { get { return _details; } set { _details = value; OnPropertyChanged("Details"); } }

    }
}
