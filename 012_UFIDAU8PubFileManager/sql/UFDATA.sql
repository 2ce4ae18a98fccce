-- Account database table read by the FindAccReference stand-in (stubs/FindAccReference): the
-- attachment files the account's documents reference, by the server file name the file manager
-- handed out (FileManagerClient AddFile: "<guid>.txt").
CREATE TABLE AccessoryRef (
    cFileName nvarchar(255) NOT NULL
);
