/*
 * Pairs a UID, passed on to the Uid base, with a name that must be neither null nor empty;
 * ToString returns that name instead of the UID.
 */
using System;

namespace Meltavex.Common.DicomData
{
    public sealed class AbstractSyntax : Uid
    {
        string name = string.Empty;

        public AbstractSyntax( string uid, string name ) : base( uid )
        {
            if ( name == null ||
                 name == string.Empty )
            {
                throw new ArgumentNullException( "name" );
            }
            else
            {
                this.name = name;
            }
        }

        public string ToString()
        {
            return name;
        }
    }
}
