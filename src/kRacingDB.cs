/*
 * Every method opens a new connection through Open and runs one statement. Its arguments bind in
 * order to the parameters @0, @1 and so on, and the connection is closed again at once; nothing
 * stays open between calls. Open builds the database from the embedded schema and seed scripts
 * when the file does not exist. Awake reads the level table once into arrayLevelExp, which
 * UpdateKPointExp uses to raise levels.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Microsoft.Data.Sqlite;

// The player's data in SQLite (persistentDataPath/kRacing.db), made on first use from Data/schema.sql and Data/seed.sql.
// Rows come back as ArrayList of Hashtable keyed by column name, integers as Int32.
[System.Serializable]
public class kRacingDB : MonoBehaviour {

	public int[] arrayLevelExp;
	public static string[] m_PartColumns = {"p_bumperID", "p_wheelID", "p_mufflerID", "p_spoilerID", "p_colorID", "p_decalID"};

	public virtual void Awake() {
		// arrayLevelExp[level] is the total exp that takes a user past that level.
		ArrayList rows = Query("SELECT * FROM level_exp ORDER BY level");
		// Sized as row count plus one, so level numbers index the array directly. Example: rows
		// for levels 1, 2, 3 give four slots, and slot 0 stays 0. A level number above the row
		// count throws.
		arrayLevelExp = new int[rows.Count + 1];
		foreach (Hashtable row in rows)
			arrayLevelExp[(int)row["level"]] = (int)row["exp"];
	}

	public virtual ArrayList GetUserInfo(string userid) {
		return Query("SELECT * FROM users WHERE id=@0", userid);
	}

	public virtual ArrayList GetMissionList() {
		return Query("SELECT * FROM missions ORDER BY no");
	}

	// "N": N is the user's current mission; a second token marks it failed once, so its tips are not shown again.
	public virtual string GetCurrentMission(string userid) {
		// Reads the first users row; an unknown user makes the [0] index throw.
		return (string)((Hashtable)GetUserInfo(userid)[0])["mission"];
	}

	public virtual void MissionPassed(string userid, int missionNo) {
		// Only the first token is compared, so a mission marked failed still counts as that
		// mission. Example: current "3 1", MissionPassed(user, 3) stores "4"; any other mission
		// number leaves the row as it is.
		if (int.Parse(GetCurrentMission(userid).Split(' ')[0]) == missionNo)
			Execute("UPDATE users SET mission=@1 WHERE id=@0", userid, (missionNo + 1).ToString());
	}

	public virtual void MissionFailed(string userid, int missionNo) {
		// Failing the current mission 3 stores "3 1"; failing it again writes the same value.
		if (int.Parse(GetCurrentMission(userid).Split(' ')[0]) == missionNo)
			Execute("UPDATE users SET mission=@1 WHERE id=@0", userid, missionNo + " 1");
	}

	public virtual void UpdateKPoint(string userid, int kpoint) {
		Execute("UPDATE users SET kpoint=@1 WHERE id=@0", userid, kpoint);
	}

	// Saves kpoint and exp, raises the level past every threshold the exp reaches; true when it went up.
	public virtual bool UpdateKPointExp(string userid, int kpoint, int exp) {
		int level = (int)((Hashtable)GetUserInfo(userid)[0])["level"];
		int newLevel = level;
		// Climbs while exp reaches the current level's threshold and stops at the last level.
		// Example: level 1, thresholds [0,100,250,450], exp 300: 300≥100 gives 2, 300≥250 gives 3,
		// 300<450 stops, so it returns true. The level never goes down.
		while (newLevel < arrayLevelExp.Length - 1 && exp >= arrayLevelExp[newLevel])
			newLevel++;
		Execute("UPDATE users SET kpoint=@1, exp=@2, level=@3 WHERE id=@0", userid, kpoint, exp, newLevel);
		return newLevel > level;
	}

	public virtual ArrayList GetSelectedCarInfo(int carId, string userid) {
		return Query("SELECT * FROM cars WHERE userid=@0 AND carid=@1", userid, carId);
	}

	// Highest level first: row 0 holds the top values and max levels.
	public virtual ArrayList GetUpgradeTableForCar(int carId) {
		return Query("SELECT * FROM upgrades WHERE carid=@0 ORDER BY level DESC", carId);
	}

	public virtual ArrayList GetUpgradeTableForCarByLevel(int carId, int level) {
		return Query("SELECT * FROM upgrades WHERE carid=@0 AND level=@1", carId, level);
	}

	public virtual void UpdateCarInfoLV(int speedLv, int handlingLv, int accelLv, int armorLv, int speed, int handling, int accel, int armor, string userid, int carId) {
		Execute("UPDATE cars SET upSpeedLevel=@0, upHandlingLevel=@1, upAccelLevel=@2, upArmorLevel=@3, speed=@4, handling=@5, accel=@6, armor=@7 WHERE userid=@8 AND carid=@9",
			speedLv, handlingLv, accelLv, armorLv, speed, handling, accel, armor, userid, carId);
	}

	public virtual ArrayList GetParts(int partType, int carId) {
		// Rows with carid -1 fit every car and are listed alongside that car's own parts.
		return Query("SELECT * FROM parts WHERE type=@0 AND (carid=@1 OR carid=-1) ORDER BY id", partType, carId);
	}

	public virtual ArrayList GetPart(int partId) {
		return Query("SELECT * FROM parts WHERE id=@0", partId);
	}

	public virtual bool HasPart(string userid, int partId) {
		return Query("SELECT * FROM user_parts WHERE userid=@0 AND partid=@1", userid, partId).Count > 0;
	}

	public virtual void BuyPart(string userid, int partId, int kpoint) {
		// Both statements run in one command. INSERT OR IGNORE leaves an owned part as it is, but
		// the kpoint is subtracted either way.
		Execute("INSERT OR IGNORE INTO user_parts VALUES (@0, @1); UPDATE users SET kpoint=kpoint-@2 WHERE id=@0", userid, partId, kpoint);
	}

	// partType 0..5 as in the parts table; partId -1 takes the part off.
	public virtual void SetCarPart(string userid, int carId, int partType, int partId) {
		// A column name cannot be a parameter, so it is taken from m_PartColumns. A partType
		// outside 0..5 throws before any SQL runs.
		Execute("UPDATE cars SET " + m_PartColumns[partType] + "=@2 WHERE userid=@0 AND carid=@1", userid, carId, partId);
	}

	public virtual void SetLogoutUser(string userid) {
		Execute("UPDATE users SET login=0 WHERE id=@0", userid);
	}

	public virtual void SetSignoutUser(string userid) {
		// Sign-out writes -1 where log-out writes 0, so the two states stay apart.
		Execute("UPDATE users SET login=-1 WHERE id=@0", userid);
	}

	SqliteConnection Open() {
		string path = Path.Combine(Application.persistentDataPath, "kRacing.db");
		// Checked before opening, because opening creates an empty file; true means the schema and
		// seed scripts run on this connection.
		bool create = !File.Exists(path);
		SqliteConnection connection = new SqliteConnection("Data Source=" + path);
		connection.Open();
		if (create) {
			Command(connection, Resource("schema.sql")).ExecuteNonQuery();
			Command(connection, Resource("seed.sql")).ExecuteNonQuery();
		}
		return connection;
	}

	string Resource(string name) {
		// A resource name that does not exist gives a null stream, and the StreamReader
		// constructor throws.
		return new StreamReader(typeof(kRacingDB).Assembly.GetManifestResourceStream(name)).ReadToEnd();
	}

	SqliteCommand Command(SqliteConnection connection, string sql, params object[] args) {
		SqliteCommand command = connection.CreateCommand();
		command.CommandText = sql;
		for (int i = 0; i < args.Length; i++)
			command.Parameters.AddWithValue("@" + i, args[i]);
		return command;
	}

	void Execute(string sql, params object[] args) {
		using (SqliteConnection connection = Open())
			Command(connection, sql, args).ExecuteNonQuery();
	}

	ArrayList Query(string sql, params object[] args) {
		ArrayList rows = new ArrayList();
		using (SqliteConnection connection = Open())
		using (SqliteDataReader reader = Command(connection, sql, args).ExecuteReader()) {
			while (reader.Read()) {
				Hashtable row = new Hashtable();
				for (int i = 0; i < reader.FieldCount; i++) {
					object value = reader.GetValue(i);
					// SQLite returns integers as long; Convert.ToInt32 throws on a value outside
					// the Int32 range.
					row[reader.GetName(i)] = value is long ? (object)System.Convert.ToInt32(value) : value;
				}
				rows.Add(row);
			}
		}
		return rows;
	}

	public virtual void SetCarColor(string userid, int carId, string color) {
		Execute("UPDATE cars SET carColor=@2 WHERE userid=@0 AND carid=@1", userid, carId, color);
	}
}
