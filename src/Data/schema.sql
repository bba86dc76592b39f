CREATE TABLE users (id TEXT PRIMARY KEY, nickname TEXT, level INTEGER, kpoint INTEGER, exp INTEGER, mission TEXT, login INTEGER);
CREATE TABLE missions (no INTEGER PRIMARY KEY, scene TEXT, stage TEXT, reward TEXT, comment TEXT, criteria TEXT, mis_type TEXT, joinAI TEXT);
CREATE TABLE cars (userid TEXT, carid INTEGER, p_bumperID INTEGER, p_wheelID INTEGER, p_mufflerID INTEGER, p_spoilerID INTEGER, p_colorID INTEGER, p_decalID INTEGER, carColor TEXT,
	speed INTEGER, handling INTEGER, accel INTEGER, armor INTEGER, upSpeedLevel INTEGER, upHandlingLevel INTEGER, upAccelLevel INTEGER, upArmorLevel INTEGER, PRIMARY KEY (userid, carid));
CREATE TABLE upgrades (carid INTEGER, level INTEGER, speed INTEGER, handling INTEGER, accel INTEGER, armor INTEGER,
	maxSpeedLevel INTEGER, maxHandlingLevel INTEGER, maxAccelLevel INTEGER, maxArmorLevel INTEGER, Kp_speed INTEGER, Kp_handling INTEGER, Kp_accel INTEGER, Kp_armor INTEGER, PRIMARY KEY (carid, level));
CREATE TABLE parts (id INTEGER PRIMARY KEY, type INTEGER, carid INTEGER, name TEXT, price INTEGER);
CREATE TABLE user_parts (userid TEXT, partid INTEGER, PRIMARY KEY (userid, partid));
CREATE TABLE level_exp (level INTEGER PRIMARY KEY, exp INTEGER);
