/*
 * Content contract with an untyped Value; IContentNormalizeable<T> adds Normalize, which returns
 * the type T.
 */
using Bravatec.Core.Enums.CosmosDB;

using System;

namespace Bravatec.Core.Interfaces.Api.Bravatec {
	public interface IContent {
		Guid Id { get; set; }

		ContentType Type { get; set; }

		string Description { get; set; }

		object Value { get; set; }
	}

	public interface IContentNormalizeable<T> : IContent {
		T Normalize();
	}
}
