-- The catalog of the MOM middleware stand-in (stubs/MOM): entity tags, application types, message types,
-- application tags and subscriptions, kept in the workflow database.
CREATE TABLE MOM_Catalog (
  ID int NOT NULL PRIMARY KEY,
  Kind nvarchar(20) NOT NULL,
  Code nvarchar(100) NOT NULL,
  Name nvarchar(200) NULL,
  ParentID int NULL,
  Detail ntext NULL
);
