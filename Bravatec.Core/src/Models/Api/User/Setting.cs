/*
 * Pairs a string key with an untyped value, without change notification.
 */
using System;

namespace Bravatec.Core.Models.Api.User
{
    public class Setting
    {
        public string Key { get; set; }

        public Object Value { get; set; }
    }
}
