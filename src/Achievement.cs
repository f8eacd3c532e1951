/*
 * Maps one row of the achievements table through SQLite column attributes: id, rank, and a name
 * and description, each paired with a Ru column.
 */
using SQLite;

[Table("achievements")]
public class Achievement
{
    [Column("id")]
    public int Id { get; set; }

    [Column("name")]
    public string Name { get; set; }

    [Column("name_ru")]
    public string NameRu { get; set; }

    [Column("description")]
    public string Description { get; set; }

    [Column("description_ru")]
    public string DescriptionRu { get; set; }
    
    [Column("rank")]
    public int Rank { get; set; }
}
