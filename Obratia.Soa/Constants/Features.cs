/*
 * Fixed Guid identifiers for features, kept as static readonly fields so every caller compares
 * against the same values, which carry meaning only as identities.
 */
using System;

namespace Obratia.Soa.Constants
{
    /// <summary>
    /// Identifiers of the licensable features of the vocabulary.
    /// </summary>
    public static class Features
    {
        public static readonly Guid Forward = new Guid( "C4395646-11F6-403D-8553-0072D063DE7B" );
        public static readonly Guid Decide = new Guid( "2FB5F33B-F1A0-4B50-A6B3-94F432B2482B" );
        public static readonly Guid Compute = new Guid( "77B89A57-59DB-4924-B78A-E5124E1A5BB1" );
        public static readonly Guid TokensDocument = new Guid( "CE91194D-7784-4D00-BA5B-3AC047AF6921" );
    }
}
