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
-- The client's message types in their plainest form: 1 mail, 6 IM. Both carry
-- <Message xmlns="UFIDA.U8.Pub.MessageCenter"><Content>text</Content></Message>: mail renders it as its text,
-- IM hands the message itself on (IMSender reads it as XML).
INSERT OR IGNORE INTO msgTypeTable (id, name, schema, sendertype, parentid) VALUES
(1, 'Mail', '<xs:schema xmlns:xs="http://www.w3.org/2001/XMLSchema" targetNamespace="UFIDA.U8.Pub.MessageCenter" elementFormDefault="qualified"><xs:element name="Message"><xs:complexType><xs:sequence><xs:element name="Content" type="xs:string"/></xs:sequence></xs:complexType></xs:element></xs:schema>', 2, 0),
(6, 'IM', '<xs:schema xmlns:xs="http://www.w3.org/2001/XMLSchema" targetNamespace="UFIDA.U8.Pub.MessageCenter" elementFormDefault="qualified"><xs:element name="Message"><xs:complexType><xs:sequence><xs:element name="Content" type="xs:string"/></xs:sequence></xs:complexType></xs:element></xs:schema>', 8, 0);
INSERT OR IGNORE INTO msgStyleTable (id, name, style, typeid, sendertype) VALUES
(1, 'Mail', '<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:m="UFIDA.U8.Pub.MessageCenter"><xsl:template match="/"><Text><xsl:value-of select="m:Message/m:Content"/></Text></xsl:template></xsl:stylesheet>', 1, 2),
(2, 'IM', '<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:m="UFIDA.U8.Pub.MessageCenter"><xsl:template match="/"><Text><xsl:copy-of select="m:Message"/></Text></xsl:template></xsl:stylesheet>', 6, 8);
