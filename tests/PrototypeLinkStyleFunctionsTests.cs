/*
 * Checks that each of the three link styles turns into its saved name and back again, and that
 * text matching no saved name exactly is rejected.
 */
using System;
using Quaratia.Legacy.Version3_1.DocumentModel.Generators;
using Xunit;

namespace Quaratia.Legacy.Version3_1.Tests
{
	public class PrototypeLinkStyleFunctionsTests
	{
		[Theory]
		[InlineData(PrototypeLinkStyle.AlwaysDisplayTargets, "AlwaysDisplayTargets")]
		[InlineData(PrototypeLinkStyle.DisplayMultipleTargetsOnly, "DisplayMultipleTargetsOnly")]
		[InlineData(PrototypeLinkStyle.NeverDisplayTargets, "NeverDisplayTargets")]
		public void EachLinkStyleGoesToItsSavedNameAndBack(PrototypeLinkStyle style, string name)
		{
			// Both directions use the same pair, so renaming either side alone fails here.
			Assert.Equal(name, PrototypeLinkStyleFunctions.GetString(style));
			Assert.Equal(style, PrototypeLinkStyleFunctions.GetPrototypeLinkStyle(name));
		}

		[Fact]
		public void UnknownTextThrows()
		{
			// This differs from a valid name only in the case of its first letter, so the lookup
			// must not ignore case.
			Assert.ThrowsAny<Exception>(() => PrototypeLinkStyleFunctions.GetPrototypeLinkStyle("alwaysDisplayTargets"));
		}
	}
}
