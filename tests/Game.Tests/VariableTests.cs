// The typed value under every attribute: compound attributes add into the variable they are handed.
using AssemblyCSharp;
using Xunit;

/// <summary>
/// Checks Variable's compound addition through an alias, and its round trip through MemoryArchive
/// for a string and an unsigned 64-bit value.
/// </summary>
public class VariableTests
{
    [Fact]
    public void Adding_accumulates_into_the_left_variable_and_keeps_its_type()
    {
        Variable kTotal = new Variable(EVariableType.EVT_UINT);
        // The checks read kTotal, so += on kAlias must add into the variable both names share.
        Variable kAlias = kTotal;
        kAlias += new Variable(3u);
        // 3 plus 2.6f must read 5, so the fraction is dropped rather than rounded to 6, and the
        // value stays uint.
        kAlias += 2.6f;
        Assert.IsType<uint>(kTotal.Value);
        Assert.Equal(5u, kTotal.AsUInt());
        Assert.Equal("5", kTotal.AsString());
    }

    [Fact]
    public void A_value_survives_the_archive_by_its_type()
    {
        Variable kName = new Variable(EVariableType.EVT_STRING);
        kName.Value = "alice";
        Variable kGold = new Variable(EVariableType.EVT_ULONG);
        kGold.Value = 1234567890123UL;
        MemoryArchive kArchive = new MemoryArchive();
        kName.Serialize(kArchive);
        kGold.Serialize(kArchive);
        // Reading restarts from the written bytes and follows the order of writing: the name
        // first, then the gold.
        MemoryArchive kRead = new MemoryArchive(kArchive.ToArray());
        Variable kName2 = new Variable(EVariableType.EVT_STRING);
        Variable kGold2 = new Variable(EVariableType.EVT_ULONG);
        kName2.DeSerialize(kRead);
        kGold2.DeSerialize(kRead);
        Assert.Equal("alice", kName2.AsString());
        Assert.Equal(1234567890123UL, kGold2.AsULong());
    }
}
