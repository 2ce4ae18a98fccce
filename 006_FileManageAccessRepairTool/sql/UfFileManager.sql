-- The file server's tables (UfFileManager.mdb, and the UfFileManager.db that 007 copies it into):
-- the columns that the repair tools (006, 007) and the file manager (013) read and write.
-- Runs and tests make the .mdb/.db files from this script; the .mdb files are opened by the OleDb
-- stand-in as SQLite files. Number columns default to 0, as Access number fields do.
CREATE TABLE MainFileInfoTable (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    FileName VARCHAR(255),
    OwnerName VARCHAR(50),
    FileSize INTEGER DEFAULT 0,
    FileStatus TINYINT DEFAULT 0
);

CREATE TABLE SubFileTable (
    id INTEGER,
    [database] VARCHAR(50),
    Account VARCHAR(50),
    [Year] INTEGER DEFAULT 0,
    isRefed INTEGER DEFAULT 0
);
