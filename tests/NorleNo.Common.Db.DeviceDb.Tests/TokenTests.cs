/*
 * Checks that the netlist token constructor turns its text into a typed value: a name looked up in
 * the database's name manager, a direction that replaces the token id, or an integer from decimal
 * or quoted bit-literal text. Malformed text adds an entry to the build database's error list
 * instead of throwing.
 */
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Common.Db.DeviceDb.Parse;
using Xunit;

namespace NorleNo.Common.Db.DeviceDb.Tests
{
    /// <summary>
    /// Netlist tokens carry the value their text stands for.
    /// </summary>
    public class TokenTests
    {
        [Fact]
        public void TokensCarryNamesDirectionsAndNumbers()
        {
            CyDB db = new CyDB(new CyDBOptions(), null);
            CyBuildDB bdb = new CyBuildDB(db);

            CyVh2Token name = new CyVh2Token(bdb, CyVh2TokenId.NAME, "clk", 4, 2);
            // The line passed in as 4 is reported as 5.
            Assert.Equal(5, name.Line);
            Assert.Same(db.NameMgr.FindName("clk").NameNode, name.AsName);
            CyVh2Token dir = new CyVh2Token(bdb, CyVh2TokenId.INOUT, "inout", 0, 0);
            Assert.Equal(CyVh2TokenId.DIRECTION, dir.TokenId);
            Assert.Equal(CyDirection.INOUT, dir.AsDirName.Direction);
            // The quoted bits 0101 read as binary give 5.
            Assert.Equal(5, new CyVh2Token(bdb, CyVh2TokenId.BITLIT, "\"0101\"", 0, 0).AsInt);
            Assert.Equal(42, new CyVh2Token(bdb, CyVh2TokenId.INTEGER, "42", 0, 0).AsInt);
            Assert.Empty(bdb.Errors);

            // An unterminated string and a bad bit literal are parse errors.
            CyVh2Token str = new CyVh2Token(bdb, CyVh2TokenId.QSTRING, "\"abc", 0, 0);
            // Even with the error, the token still gives a name, here "ab".
            Assert.Equal("ab", str.AsName.Name.Value);
            new CyVh2Token(bdb, CyVh2TokenId.BITLIT, "\"012\"", 0, 0);
            // Each bad token added one error, and the good tokens above added none.
            Assert.Equal(2, bdb.Errors.Count);
        }
    }
}
