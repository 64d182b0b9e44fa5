/*
 * A database user, named and attached to its database through DatabaseChild.
 */
using System;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data
{
    internal class User : DatabaseChild
    {
        public User(String name, IDatabase database) : base(name, database)
        {
        }
    }
}
