-- SQLite schema of MessageCenter\MsgCenter.db and MessageCenter\MsgCenterForThirdPart.db (same tables in both),
-- as SQLDAOImp reads and writes them.
CREATE TABLE IF NOT EXISTS messageTable (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    typeid INTEGER NOT NULL,
    subject TEXT,
    context TEXT,
    styleid INTEGER NOT NULL DEFAULT 0,
    sender TEXT,
    receiver TEXT,
    sendertype INTEGER NOT NULL DEFAULT 0,
    lang TEXT,
    account TEXT,
    yearstr TEXT,
    attached TEXT,
    token TEXT
);
CREATE TABLE IF NOT EXISTS msgTypeTable (
    id INTEGER PRIMARY KEY,
    name TEXT,
    schema TEXT,
    sendertype INTEGER NOT NULL DEFAULT 0,
    parentid INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS msgStyleTable (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    name TEXT,
    style TEXT,
    typeid INTEGER NOT NULL,
    sendertype INTEGER NOT NULL,
    parentid INTEGER NOT NULL DEFAULT 0
);
